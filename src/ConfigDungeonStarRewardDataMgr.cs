/*
 * Caches star-reward rows in a static dictionary keyed by id, filled from ConfigManager on first
 * access. Rows are stored as they are, with no Init step; their reward JSON is parsed only when
 * GetRewardList is called. Add replaces a row whose id is already present. Get returns null for an
 * unknown id.
 */
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigDungeonStarRewardDataMgr
{
    private static Dictionary<int, ConfigDungeonStarRewardData> _dungeonStarShopDataDict;

    public ConfigDungeonStarRewardDataMgr()
    {
    }

    public static void Add(ConfigDungeonStarRewardData data)
    {
        if (_dungeonStarShopDataDict == null)
        {
            _dungeonStarShopDataDict = new Dictionary<int, ConfigDungeonStarRewardData>();
        }

        if (_dungeonStarShopDataDict.ContainsKey(data.id))
        {
            _dungeonStarShopDataDict[data.id] = data;
        }
        else
        {
            _dungeonStarShopDataDict.Add(data.id, data);
        }
    }

    public static ConfigDungeonStarRewardData Get(int id)
    {
        if (_dungeonStarShopDataDict == null)
        {
            Load();
        }

        if (_dungeonStarShopDataDict.ContainsKey(id))
        {
            return _dungeonStarShopDataDict[id];
        }

        return null;
    }

    /// <summary>
    /// Triggers the load if needed, so the count reflects the whole table rather than only rows
    /// added by hand.
    /// </summary>
    public static int GetCount()
    {
        if (_dungeonStarShopDataDict == null)
        {
            Load();
        }

        return _dungeonStarShopDataDict.Count;
    }

    /// <summary>
    /// Runs only while the dictionary is null.
    /// </summary>
    public static void Load()
    {
        if (_dungeonStarShopDataDict == null)
        {
            ConfigDungeonStarRewardData[] list = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDungeonStarRewardData>();
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    Add(list[i]);
                }
            }
            else
                Logger.Debug("ConfigDungeonStarRewardData列表数据为null。");
        }
    }
}
