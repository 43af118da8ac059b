/*
 * Caches tip records by id and serves random tip text for a numeric tip type. Records load from
 * ConfigManager when first needed. GetTipsByType scans every record's type array and collects the
 * content of each record that lists the requested type. It then memoizes that list in a second
 * dictionary so later calls skip the scan. GetRandomLoadingTip picks one entry from the list and
 * turns '^' into line breaks, and the named wrappers pass fixed type numbers 11 to 15.
 */
using System;
using System.Collections.Generic;

public class ConfigTipsData : ConfigBase
{
    public int id;
    public int[] type;
    public string caption;
    public string content;
    public int num;
}

/// <summary>
/// 提示配置数据
/// </summary>
public static class ConfigTipsDataMgr
{
    public enum eTipType
    {
        TIP_PURCHASE_BIND = 10029,
    }

    static Dictionary<int, ConfigTipsData> _tipsDataDict;
    /// <summary>
    /// Maps a tip type to the content strings of the records that list it. It is created up front
    /// and filled on first request, but only for types that have at least one tip.
    /// </summary>
    static Dictionary<int, List<string>> _type2tipsDict = new Dictionary<int, List<string>>();
    /// <summary>
    /// 添加一条数据
    /// </summary>
    public static void Add(ConfigTipsData data)
    {
        if (null == _tipsDataDict)
        {
            _tipsDataDict = new Dictionary<int, ConfigTipsData>();
        }

        if (_tipsDataDict.ContainsKey(data.id))
        {
            _tipsDataDict[data.id] = data;
        }
        else
        {
            _tipsDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// 获取一条数据
    /// </summary>
    public static ConfigTipsData Get(int id)
    {
        if (null == _tipsDataDict)
        {
            Load();
        }

        if (_tipsDataDict.ContainsKey(id))
        {
            return _tipsDataDict[id];
        }

        return null;
    }

    /// <summary>
    /// 获取某类型的全部tips
    /// </summary>
    public static List<string> GetTipsByType(int type)
    {
        if (null == _tipsDataDict)
        {
            Load();
        }

        // Returns the cached list instance itself, so a caller that changes it changes what later
        // calls see.
        if (_type2tipsDict.ContainsKey(type))
        {
            return _type2tipsDict[type];
        }

        List<string> tipsStrs = new List<string>();
        foreach (ConfigTipsData data in _tipsDataDict.Values)
        {
            // A record that lists the same type twice adds its content twice, which doubles its
            // chance in the random pick.
            for (int i = 0; i < data.type.Length; i++)
            {
                if (data.type[i] == type)
                {
                    tipsStrs.Add(data.content);
                }
            }
        }

        // A type with no tips returns null and is not cached, so each request for it rescans every
        // record.
        if (tipsStrs.Count > 0)
        {
            _type2tipsDict.Add(type, tipsStrs);

            return tipsStrs;
        }

        return null;
    }

    /// <summary>
    /// 获取一条加载提示
    /// </summary>
    public static string GetRandomLoadingTip(int type)
    {
        List<string> tipsStrs = GetTipsByType(type);
        // GetTipsByType returns null for a type with no tips, and this check turns that into an
        // empty string.
        if (null != tipsStrs && tipsStrs.Count > 0)
        {
            // The chosen index comes from Utils.Rnd called with 0 and the list count.
            return tipsStrs[Utils.Rnd(0, tipsStrs.Count)].Replace('^', '\n'); //user change line chars
        }

        return string.Empty;
    }

    /// <summary>
    /// 获取关卡加载提示
    /// </summary>
    public static string GetRandomLevelLoadingTip()
    {
        // Each wrapper differs only in the fixed type number it passes. Records whose type array
        // holds that number form the pool.
        return GetRandomLoadingTip(11);
    }

    /// <summary>
    /// 获取挑战使命加载提示
    /// </summary>
    public static string GetRandomChallengeLoadingTip()
    {
        return GetRandomLoadingTip(12);
    }

    /// <summary>
    /// 获取竞技场加载提示
    /// </summary>
    public static string GetRandomQualifyingLoadingTip()
    {
        return GetRandomLoadingTip(13);
    }

    /// <summary>
    /// 获取PK加载提示
    /// </summary>
    public static string GetRandomPKLoadingTip()
    {
        return GetRandomLoadingTip(15);
    }

    /// <summary>
    /// 获取资源npc加载提示
    /// </summary>
    public static string GetRandomTreasureLoadingTip()
    {
        return GetRandomLoadingTip(14);
    }


    /// <summary>
    /// 读取提示数据
    /// </summary>
    public static void Load()
    {
        // Loads only while the dictionary is null. An empty or null config only logs.
        if (null == _tipsDataDict)
        {
            ConfigTipsData[] tipsDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTipsData>();
            if (null != tipsDatas && tipsDatas.Length > 0)
            {
                for (int i = 0; i < tipsDatas.Length; i++)
                {
                    Add(tipsDatas[i]);
                }
            }
            else
            {
                Logger.Debug("提示表为null。");
            }
        }
    }
}
