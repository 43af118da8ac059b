using System.Collections.Generic;

/// <summary>
/// 结算角色推荐表: a player offered on the result screen, with the bonuses it brings.
/// </summary>
public class ConfigResultPlayerTipData : ConfigBase
{
    public int id;
    /// <summary>The offered player's id.</summary>
    public int item_id;
    /// <summary>ConfigDungeonDataMgr.OpenClass of the result screens that offer it.</summary>
    public int open_class;
    public string texture;
    /// <summary>"itemId,count"</summary>
    public string cost;
    /// <summary>Score bonus in percent.</summary>
    public int goal_add;
    /// <summary>Gold bonus in percent.</summary>
    public int gold_add;

    public int GetGoalAdd()
    {
        return goal_add;
    }

    public int GetGoldAdd()
    {
        return gold_add;
    }
}

public static class ConfigResultPlayerTipDataMgr
{
    private static Dictionary<int, ConfigResultPlayerTipData> _resultPlayerTipDataDict;

    public static void Add(ConfigResultPlayerTipData data)
    {
        if (_resultPlayerTipDataDict == null)
        {
            _resultPlayerTipDataDict = new Dictionary<int, ConfigResultPlayerTipData>();
        }

        if (_resultPlayerTipDataDict.ContainsKey(data.id))
        {
            _resultPlayerTipDataDict[data.id] = data;
        }
        else
        {
            _resultPlayerTipDataDict.Add(data.id, data);
        }
    }

    public static ConfigResultPlayerTipData Get(int id)
    {
        if (_resultPlayerTipDataDict == null)
        {
            Load();
        }

        if (_resultPlayerTipDataDict.ContainsKey(id))
        {
            return _resultPlayerTipDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// The rows of this open class whose player the player does not own yet.
    /// </summary>
    public static List<ConfigResultPlayerTipData> GetResultPlayerTipDatasAtLast(int openClass)
    {
        if (_resultPlayerTipDataDict == null)
        {
            Load();
        }

        List<ConfigResultPlayerTipData> list = new List<ConfigResultPlayerTipData>();
        foreach (ConfigResultPlayerTipData data in _resultPlayerTipDataDict.Values)
        {
            if (data.open_class == openClass && GameData.GetPlayerLevel(data.item_id) <= 0)
            {
                list.Add(data);
            }
        }
        return list;
    }

    /// <summary>
    /// A shuffled copy; the given list is left as it is.
    /// </summary>
    public static List<T> RandomSortList<T>(List<T> tempList)
    {
        List<T> newList = new List<T>();
        foreach (T item in tempList)
        {
            newList.Insert(UnityEngine.Random.Range(0, newList.Count + 1), item);
        }
        return newList;
    }

    public static void Load()
    {
        if (_resultPlayerTipDataDict == null)
        {
            ConfigResultPlayerTipData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigResultPlayerTipData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("结算角色推荐表为null。");
            }
        }
    }
}
