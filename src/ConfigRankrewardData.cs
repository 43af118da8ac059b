/*
 * Holds the rank reward table's rows in an id-keyed dictionary that is filled on first use, and
 * maps a rank to the reward of the band holding it. GetRankReward loads the table if needed, then
 * scans the rows for a band whose range contains the rank and returns a new list holding that
 * band's items. Callers can therefore add to or remove from the result without changing the table.
 */
using System.Collections.Generic;

/// <summary>
/// 排行奖励表: the reward of a band of ranks (at most 4 items).
/// </summary>
public class ConfigRankrewardData : ConfigBase
{
    public int id;
    public int rank_min;
    public int rank_max;
    public List<ItemData> reward;
}

public static class ConfigRankrewardDataMgr
{
    private static Dictionary<int, ConfigRankrewardData> _rankrewardDataDict;

    public static void Add(ConfigRankrewardData data)
    {
        if (_rankrewardDataDict == null)
        {
            _rankrewardDataDict = new Dictionary<int, ConfigRankrewardData>();
        }

        // A later row with the same id replaces the earlier one.
        if (_rankrewardDataDict.ContainsKey(data.id))
        {
            _rankrewardDataDict[data.id] = data;
        }
        else
        {
            _rankrewardDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// The reward of the band holding this rank; empty when no band does.
    /// </summary>
    public static List<ItemData> GetRankReward(int rank)
    {
        if (_rankrewardDataDict == null)
        {
            Load();
        }

        foreach (ConfigRankrewardData data in _rankrewardDataDict.Values)
        {
            // Both ends are inclusive, so a band of 4 to 10 covers ranks 4 and 10.
            if (rank >= data.rank_min && rank <= data.rank_max)
            {
                return new List<ItemData>(data.reward);
            }
        }
        return new List<ItemData>();
    }

    public static void Load()
    {
        if (_rankrewardDataDict == null)
        {
            ConfigRankrewardData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigRankrewardData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("排行奖励表为null。");
            }
        }
    }
}
