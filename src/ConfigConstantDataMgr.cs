/*
 * Caches the constant config table in a static dictionary keyed by each row's key. The first Get
 * call loads the table from ConfigManager while the dictionary is still null. Add replaces a row
 * whose key is already present, so the last row with a given key wins. GetInt and GetInts read a
 * value as one integer or as a comma-separated list. IsInPurchaseBindTime uses the same lookup to
 * read an hour window for the current weekday.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigConstantDataMgr
{
    /// <summary>
    /// Item ids of currencies: Ticket is the wheel coupon.
    /// </summary>
    public enum CurrencyType
    {
        Ticket = 4,
    }

    /// <summary>
    /// globalData.tili_infinite values.
    /// </summary>
    public enum PurchaseBuy
    {
        No = 0,
        Yes = 1,
    }

    /// <summary>
    /// Stays null until Add or Load runs. Get and Load treat null as meaning the table has not been
    /// loaded yet.
    /// </summary>
    private static Dictionary<string, ConfigConstantData> _constantDataDict;

    public ConfigConstantDataMgr()
    {
    }

    public static void Add(ConfigConstantData data)
    {
        if (_constantDataDict == null)
        {
            _constantDataDict = new Dictionary<string, ConfigConstantData>();
        }

        if (_constantDataDict.ContainsKey(data.key))
        {
            _constantDataDict[data.key] = data;
        }
        else
        {
            _constantDataDict.Add(data.key, data);
        }
    }

    /// <summary>
    /// Returns null for a key that is not in the table. GetInt, GetInts and IsInPurchaseBindTime
    /// use the result without a null check, so a missing key throws there.
    /// </summary>
    public static ConfigConstantData Get(string key)
    {
        if (_constantDataDict == null)
        {
            Load();
        }

        if (_constantDataDict.ContainsKey(key))
        {
            return _constantDataDict[key];
        }
        
        return null;
    }

    public static int GetInt(string key)
    {
        ConfigConstantData data = Get(key);
        return int.Parse(data.value);
    }

    public static List<int> GetInts(string key)
    {
        ConfigConstantData data = Get(key);
        // For example, "3,5,8" becomes [3,5,8]. An empty entry, as in "3,,8", makes int.Parse
        // throw.
        string[] strList = data.value.Split(",".ToCharArray());
        List<int> intList = new List<int>();
        for (int i = 0; i < strList.Length; ++i)
        {
            intList.Add(int.Parse(strList[i]));
        }
        return intList;
    }

    /// <summary>
    /// DayOfWeek runs from 0 (Sunday) to 6 (Saturday), so a Wednesday reads "purchase_day_3". With
    /// a value of "9,21" this returns true for hours 9 through 21, both ends included.
    /// </summary>
    public static bool IsInPurchaseBindTime(int timestamp)
    {
        System.DateTime curTime = Singleton<Clock>.Instance.GetTime(timestamp);
        int curDayOfWeek = (int)curTime.DayOfWeek;
        string bindTimeStr = ConfigConstantDataMgr.Get("purchase_day_" + curDayOfWeek % 7).value;
        string[] bindTimeList = bindTimeStr.Split(",".ToCharArray());
        int startHourOfDay = int.Parse(bindTimeList[0]);
        int endHourOfDay = int.Parse(bindTimeList[1]);
        if (curTime.Hour >= startHourOfDay && curTime.Hour <= endHourOfDay)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs only while the dictionary is null, and adds rows one at a time through Add. The table
    /// is loaded at most once unless the dictionary is reset.
    /// </summary>
    public static void Load()
    {
        if (_constantDataDict == null)
        {
            ConfigConstantData[] list = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigConstantData>();
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    Add(list[i]);
                }
            }
            else
                Logger.Debug("关于表为null。");
        }
    }
}
