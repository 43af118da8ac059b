/*
 * Keeps dungeon map object rows in a static dictionary keyed by id; the row type is a subtype of
 * ConfigMapObjectData with no members of its own. Load fills the dictionary on first access from
 * the ConfigManager singleton and runs Init on each row before Add stores it. Loop feeds rows to a
 * predicate until it returns true. Both list builders pass a predicate that always returns false,
 * so every row is tested against the group and scheme pair. One builder returns the matches typed
 * as dungeon rows, the other as the base map object type.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Adds no fields, so it shares the base columns and Init, but ConfigManager is asked for it under
/// its own type.
/// </summary>
public class ConfigMapObjectDungeonData : ConfigMapObjectData
{

}

public static class ConfigMapObjectDungeonDataMgr
{

    private static Dictionary<int, ConfigMapObjectDungeonData> _mapObjectDungeonDataDict;

    public static void Add(ConfigMapObjectDungeonData data)
    {
        if (_mapObjectDungeonDataDict == null)
        {
            _mapObjectDungeonDataDict = new Dictionary<int, ConfigMapObjectDungeonData>();
        }
        // Duplicate ids overwrite, so the last row read for an id is the one kept.
        if (_mapObjectDungeonDataDict.ContainsKey(data.id))
        {
            _mapObjectDungeonDataDict[data.id] = data;
        }
        else
        {
            _mapObjectDungeonDataDict.Add(data.id, data);
        }
    }

    public static ConfigMapObjectDungeonData Get(int id)
    {
        if (_mapObjectDungeonDataDict == null)
        {
            Load();
        }
        if (_mapObjectDungeonDataDict.ContainsKey(id))
        {
            return _mapObjectDungeonDataDict[id];
        }
        return null;
    }

    public static void Loop(Predicate<ConfigMapObjectDungeonData> func)
    {
        if (_mapObjectDungeonDataDict == null)
        {
            Load();
        }
        foreach (KeyValuePair<int, ConfigMapObjectDungeonData> kv in _mapObjectDungeonDataDict)
        {
            if (func(kv.Value))
                break;
        }
    }


    //关卡对像列表[关卡对像类型,情景]
    public static List<ConfigMapObjectDungeonData> GetMapObjectDungeonDataList(int group, int scheme)
    {
        List<ConfigMapObjectDungeonData> mapObjectDungeonDataList = new List<ConfigMapObjectDungeonData>();
        Loop(cmod =>
        {
            if (cmod.group == group && cmod.scheme == scheme)
            {
                mapObjectDungeonDataList.Add(cmod);
            }
            return false;
        });

        return mapObjectDungeonDataList;
    }

    /// <summary>
    /// Applies the same filter as GetMapObjectDungeonDataList but fills a list of the base type. A
    /// List of the subtype cannot be passed where a List of the base type is expected, so the
    /// matches are copied into this new list.
    /// </summary>
    public static List<ConfigMapObjectData> GetMapObjectDataList(int group,int scheme)
    {
        List<ConfigMapObjectData> mapObjectDataList = new List<ConfigMapObjectData>();
        Loop(cmod =>
        {
            if(cmod.group == group && cmod.scheme == scheme)
            {
                // The upcast always succeeds, since every dungeon row derives from
                // ConfigMapObjectData.
                mapObjectDataList.Add((ConfigMapObjectData)cmod);
            }
            return false;
        });
        
        return mapObjectDataList;
    }

    public static void Load()
    {
        // Reads the table once. If there are no rows the dictionary stays null, and the next Get
        // or Loop calls Load again.
        if (_mapObjectDungeonDataDict == null)
        {
            ConfigMapObjectDungeonData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigMapObjectDungeonData>();
            if (datas != null && datas.Length > 0)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    datas[i].Init();
                    Add(datas[i]);
                }
            }
            else
            {
                Logger.Debug("关卡地图对像列表数据为null。");
            }
        }
    }
}
