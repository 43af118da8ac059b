/*
 * Caches dungeon rows in a static dictionary keyed by id, loaded from ConfigManager on first use.
 * Load calls Init on each row, so conditions, rewards and speeds are parsed before any lookup. The
 * list queries scan every cached row and return new lists that hold the same row objects.
 * GetNextDungeonId picks the neighbour of a row in the Values enumeration, not the row's next_id
 * field.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeTitans.JSon;

public static class ConfigDungeonDataMgr
{
    public enum OpenClass
    {
        Normal = 1,
    }

    private static Dictionary<int, ConfigDungeonData> _dungeonDataDict;

    /// <summary>
    /// A row whose id is already present replaces the earlier row.
    /// </summary>
    public static void Add(ConfigDungeonData data)
    {
        if (_dungeonDataDict == null)
        {
            _dungeonDataDict = new Dictionary<int, ConfigDungeonData>();
        }

        if (_dungeonDataDict.ContainsKey(data.id))
        {
            _dungeonDataDict[data.id] = data;
        }
        else
        {
            _dungeonDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public static ConfigDungeonData Get(int id)
    {
        if (_dungeonDataDict == null)
        {
            Load();
        }

        if (_dungeonDataDict.ContainsKey(id))
        {
            return _dungeonDataDict[id];
        }
        
        return null;
    }

    /// <summary>
    /// Keeps rows whose category_id equals BlockID. Order follows the dictionary's enumeration.
    /// </summary>
    public static List<ConfigDungeonData> GetLevelListByBlockID(int BlockID)
    {
        if (_dungeonDataDict == null)
        {
            Load();
        }

        List<ConfigDungeonData> tempList = new List<ConfigDungeonData>();
        foreach(KeyValuePair<int, ConfigDungeonData> v in _dungeonDataDict)
        {
            if(v.Value.category_id == BlockID)
            {
                tempList.Add(v.Value);
            }
        }
        return tempList;
    }

    /// <summary>
    /// Keeps rows whose type field equals the argument.
    /// </summary>
    public static List<ConfigDungeonData> GetPTDugeonList(int type)
    {
        if (_dungeonDataDict == null)
        {
            Load();
        }
        List<ConfigDungeonData> list = new List<ConfigDungeonData>();
        foreach (KeyValuePair<int, ConfigDungeonData> v in _dungeonDataDict)
        {
            if (v.Value.type == type)
            {
                list.Add(v.Value);
            }
        }
        return list;
    }

    /// <summary>
    /// If the Values enumeration yields ids 101, 102, 103, then 102 gives 103, and the last entry,
    /// 103, gives itself. An id not in the table gives 0.
    /// </summary>
    public static int GetNextDungeonId(int curDungeonId)
    {
        int retId = 0;
        if (_dungeonDataDict == null)
        {
            Load();
        }
        List<ConfigDungeonData> list = new List<ConfigDungeonData>(_dungeonDataDict.Values);
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].id == curDungeonId)
            {
                if (i == list.Count - 1)
                {
                    retId = list[i].id;
                }
                else
                {
                    retId = list[i + 1].id;
                }
                break;
            }
        }

        return retId;
    }

    /// <summary>
    /// Calls Init on each row before caching it, and loads only while the dictionary is still null.
    /// </summary>
    public static void Load()
    {
        if (_dungeonDataDict == null)
        {
            ConfigDungeonData[] list = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDungeonData>();
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    list[i].Init();
                    Add(list[i]);
                }
            }
            else
                Logger.Debug("Dungeon列表数据为null。");
        }
    }
}
