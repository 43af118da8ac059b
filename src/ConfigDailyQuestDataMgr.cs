/*
 * Caches daily-quest rows in a static dictionary keyed by id, loaded from ConfigManager on first
 * use. Load calls Init on each row before adding it, so trigger_args_list is already filled for
 * callers. The string constants are the trigger values that ConfigDailyQuestData.GetMax switches
 * on. GetAll returns a new list of the ids in the dictionary's key enumeration order.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeTitans.JSon;

public static class ConfigDailyQuestDataMgr
{
    private static Dictionary<int, ConfigDailyQuestData> _dailyQuestDataDict;

    /// <summary>
    /// These must match the trigger column text exactly. Being const, they can serve as case labels
    /// in GetMax.
    /// </summary>
    public const string infinite_score = "infinite_score";//  无尽跑距离
    public const string task_score = "task_score";//  场景跑距离
    public const string overtake_times = "overtake_times";//  超车次数
    public const string perfectstart_times = "perfectstart_times";//  完美起步次数
    public const string pick_up_item = "pick_up_item";//  取得道具个数
    public const string qte_times = "qte_times";//  qte成功次数
    public const string pick_up_item_per_games = "pick_up_item_per_games";//  单局取得道具次数
    public const string run_x_has_not_knock = "run_x_has_not_knock";//  跑多少米未碰撞

    /// <summary>
    /// A row whose id is already present replaces the earlier row.
    /// </summary>
    public static void Add(ConfigDailyQuestData data)
    {
        if (_dailyQuestDataDict == null)
        {
            _dailyQuestDataDict = new Dictionary<int, ConfigDailyQuestData>();
        }

        if (_dailyQuestDataDict.ContainsKey(data.id))
        {
            _dailyQuestDataDict[data.id] = data;
        }
        else
        {
            _dailyQuestDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public static ConfigDailyQuestData Get(int id)
    {
        if (_dailyQuestDataDict == null)
        {
            Load();
        }

        if (_dailyQuestDataDict.ContainsKey(id))
        {
            return _dailyQuestDataDict[id];
        }
        
        return null;
    }

    /// <summary>
    /// Builds a separate list, so changing it does not alter the cache.
    /// </summary>
    public static List<int> GetAll()
    {
        if (_dailyQuestDataDict == null)
        {
            Load();
        }

        List<int> all = new List<int>();
        foreach (var id in _dailyQuestDataDict.Keys)
        {
            all.Add(id);
        }
        return all;
    }

    /// <summary>
    /// Init runs before Add, so every cached row already has its trigger arguments parsed.
    /// </summary>
    public static void Load()
    {
        if (_dailyQuestDataDict == null)
        {
            ConfigDailyQuestData[] list = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDailyQuestData>();
            if (list != null && list.Length > 0)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    list[i].Init();
                    Add(list[i]);
                }
            }
            else
                Logger.Debug("物品转换表数据为null");
        }
    }
}
