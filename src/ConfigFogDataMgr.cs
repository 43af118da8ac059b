/*
 * Caches fog rows in a static dictionary keyed by id, loaded from ConfigManager the first time Get
 * finds it null. Add replaces a row with a duplicate id, so the last one wins. Get returns null
 * for an unknown id.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ConfigFogDataMgr
{
    private static Dictionary<int, ConfigFogData> _fogDataDict;

    public static void Add(ConfigFogData data)
    {
        if (_fogDataDict == null)
        {
            _fogDataDict = new Dictionary<int, ConfigFogData>();
        }

        if (_fogDataDict.ContainsKey(data.id))
        {
            _fogDataDict[data.id] = data;
        }
        else
        {
            _fogDataDict.Add(data.id, data);
        }
    }

    public static ConfigFogData Get(int id)
    {
        if (_fogDataDict == null)
        {
            Load();
        }

        if (_fogDataDict.ContainsKey(id))
        {
            return _fogDataDict[id];
        }
        
        return null;
    }

    /// <summary>
    /// Loads the table at most once, while the dictionary is null. An empty table only logs a
    /// message.
    /// </summary>
    public static void Load()
    {
        if (_fogDataDict == null)
        {
            ConfigFogData[] list = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigFogData>();
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    Add(list[i]);
                }
            }
            else
                Logger.Debug("雾效配置表数据为null");
        }
    }
}
