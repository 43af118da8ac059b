using System;
using System.Collections.Generic;

/// <summary>
/// 道具商店表: the start props and blessings sold before a run.
/// </summary>
public class ConfigItemShopData : ConfigBase
{
    public int id;
    /// <summary>IKupaoMode.Types of the run the row is sold for.</summary>
    public int mode;
    public string name;
    public string desc;
    public string icon;
    public int item_id;
    public int item_num;
    public int price;
    /// <summary>Item id of the currency, 1 diamond or 2 gold.</summary>
    public int price_type;
    public int use_flag;
    /// <summary>1: buying rolls a blessing buff (ConfigBlessData of item_id) instead of adding stock.</summary>
    public int bless;

    public int GetItemId()
    {
        return item_id;
    }

    public int GetItemNum()
    {
        return item_num;
    }
}

public static class ConfigItemShopDataMgr
{
    private static Dictionary<int, ConfigItemShopData> _itemShopDataDict;

    public static ConfigItemShopData CurShopItemData { get; set; }

    public static void Add(ConfigItemShopData data)
    {
        if (_itemShopDataDict == null)
        {
            _itemShopDataDict = new Dictionary<int, ConfigItemShopData>();
        }

        if (_itemShopDataDict.ContainsKey(data.id))
        {
            _itemShopDataDict[data.id] = data;
        }
        else
        {
            _itemShopDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// The rows sold before a run of this mode, in table order.
    /// </summary>
    public static List<ConfigItemShopData> GetFlyAwayItemsList(IKupaoMode.Types mode)
    {
        List<ConfigItemShopData> list = new List<ConfigItemShopData>();
        Loop(delegate(ConfigItemShopData cisd)
        {
            if (cisd.mode == (int)mode)
            {
                list.Add(cisd);
            }
            return false;
        });
        return list;
    }

    public static void Loop(Predicate<ConfigItemShopData> func)
    {
        if (_itemShopDataDict == null)
        {
            Load();
        }

        foreach (KeyValuePair<int, ConfigItemShopData> kvp in _itemShopDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    public static void Load()
    {
        if (_itemShopDataDict == null)
        {
            ConfigItemShopData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemShopData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("道具商店表为null。");
            }
        }
    }
}
