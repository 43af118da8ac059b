/*
 * Holds rows of the buff table and a static index of them by id. The index is filled on first use:
 * Get or Loop finds it null and calls Load, which feeds each configured row through Add. Loop lets
 * callers visit rows with a predicate and stop early.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// buff信息表
/// </summary>
public class ConfigBuffData:ConfigBase
{
    //字段定义
    public int id;
    public string name;
    public int type;
    public float duration;
    public float value;
    public int overlap;
    public int mutex;
    public int flags;
    public int[] end_buffs;
    public string desc;
    public string icon;
    public int effect_pos;
    public string effect;
    public string camera_effect;
    public string snd;
    public string voice;
}

/// <summary>
/// buff资料管理
/// </summary>
public static class ConfigBuffDataMgr
{
    /// <summary>
    /// Null until the first Add or Load.
    /// </summary>
    private static Dictionary<int, ConfigBuffData> _buffDataDict;

    public static void Add(ConfigBuffData data)
    {
        if (_buffDataDict == null)
        {
            _buffDataDict = new Dictionary<int, ConfigBuffData>();
        }
        // Duplicate ids replace the earlier row.
        if (_buffDataDict.ContainsKey(data.id))
        {
            _buffDataDict[data.id] = data;
        }
        else
        {
            _buffDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// 通过ID获取数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static ConfigBuffData Get(int id)
    {
        if (_buffDataDict == null)
        {
            Load();
        }
        if (_buffDataDict.ContainsKey(id))
        {
            return _buffDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// Calls the predicate on each row in the dictionary's enumeration order and stops at the first
    /// true, so a search returns true once it finds its row; returning false every time visits all
    /// rows. The predicate must not add rows with new ids, since adding to a dictionary during
    /// enumeration throws.
    /// </summary>
    public static void Loop(Predicate<ConfigBuffData> func)
    {
        if (_buffDataDict == null)
        {
            Load();
        }
        foreach (KeyValuePair<int, ConfigBuffData> kvp in _buffDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    /// <summary>
    /// 加载buff资料配置表
    /// </summary>
    public static void Load()
    {
        // Loads only while the index is null; an empty or null table is only logged.
        if (_buffDataDict == null)
        {
            ConfigBuffData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigBuffData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("BUFF信息配置表数据为null。");
            }
        }
    }
}
