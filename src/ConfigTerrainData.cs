/*
 * Defines the terrain config record (id, name and an int array named scenes) and a static cache of
 * these records keyed by id. The cache is filled from ConfigManager the first time Get or Loop
 * finds the dictionary null. A lookup by id is a single dictionary probe. A lookup by name walks
 * the records through Loop and stops at the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConfigTerrainData : ConfigBase
{
    public int id;
    public string name;
    public int[] scenes;
}

/// <summary>
/// 地形配置数据
/// </summary>
public static class ConfigTerrainDataMgr
{
    /// <summary>
    /// Null until the first Add, and Load uses that null as its "not yet loaded" test.
    /// </summary>
    static Dictionary<int, ConfigTerrainData> _terrainDataDict;

    /// <summary>
    /// 添加一条数据
    /// </summary>
    public static void Add(ConfigTerrainData data)
    {
        if (null == _terrainDataDict)
        {
            _terrainDataDict = new Dictionary<int, ConfigTerrainData>();
        }

        // A repeated id overwrites the earlier record, so the last one loaded is kept.
        if (_terrainDataDict.ContainsKey(data.id))
        {
            _terrainDataDict[data.id] = data;
        }
        else
        {
            _terrainDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// 获取一条数据
    /// </summary>
    public static ConfigTerrainData Get(int id)
    {
        if (null == _terrainDataDict)
        {
            Load();
        }

        if (_terrainDataDict.ContainsKey(id))
        {
            return _terrainDataDict[id];
        }

        return null;
    }
    /// <summary>
    /// Returns the first record whose name equals the argument, using case-sensitive ordinal string
    /// equality in dictionary enumeration order. Returns null when none matches.
    /// </summary>
    public static ConfigTerrainData Get( string name )
    {
        ConfigTerrainData rCfg = null;

        Loop(delegate(ConfigTerrainData ctd )
        {
            if(ctd.name == name )
            {
                rCfg = ctd;
                // Returning true makes Loop break, so later records with the same name are never
                // seen.
                return true ;
            }

            return false ;
        });

        return rCfg;
    }
    public static void Loop(Predicate<ConfigTerrainData> func)
    {
        if (null == _terrainDataDict)
        {
            Load();
        }

        // The predicate runs on each value until it returns true.
        foreach (KeyValuePair<int, ConfigTerrainData> kvp in _terrainDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    /// <summary>
    /// 读取地形数据
    /// </summary>
    public static void Load()
    {
        // Does nothing once the dictionary exists. When the config returns null or no rows, it
        // only logs.
        if (null == _terrainDataDict)
        {
            ConfigTerrainData[] terrainDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTerrainData>();
            if (null != terrainDatas && terrainDatas.Length > 0)
            {
                for (int i = 0; i < terrainDatas.Length; i++)
                {
                    Add(terrainDatas[i]);
                }
            }
            else
            {
                Logger.Debug("地形配置表数据为null。");
            }
        }
    }
}
