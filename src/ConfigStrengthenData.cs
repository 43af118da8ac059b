using System.Collections.Generic;

/// <summary>
/// 强化表: one row per level of a player's prop, from level 0.
/// </summary>
public class ConfigStrengthenData : ConfigBase
{
    public int id;
    /// <summary>The player id.</summary>
    public int job;
    public int item_id;
    public int lv;
    /// <summary>0: unlocked by a player level above open_lv; 1: by passing past dungeon open_lv.</summary>
    public int open_type;
    public int open_lv;
    /// <summary>The buffs the prop gives at this level.</summary>
    public int[] buff_id;
    /// <summary>The cost of going from this level to the next.</summary>
    public int need_item;
    public int need_item_num;

    public int GetNeedItemId()
    {
        return need_item;
    }

    public int GetNeedItemNum()
    {
        return need_item_num;
    }
}

public static class ConfigStrengthenDataMgr
{
    private static Dictionary<int, ConfigStrengthenData> _strengthenDataDict;

    /// <summary>
    /// The prop ids of the player last passed to GetStrengthenDataCount, in table order.
    /// </summary>
    public static List<int> StrengthenPropIdList = new List<int>();

    public static void Add(ConfigStrengthenData data)
    {
        if (_strengthenDataDict == null)
        {
            _strengthenDataDict = new Dictionary<int, ConfigStrengthenData>();
        }

        if (_strengthenDataDict.ContainsKey(data.id))
        {
            _strengthenDataDict[data.id] = data;
        }
        else
        {
            _strengthenDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// The row of the player's prop at this level, or null.
    /// </summary>
    public static ConfigStrengthenData GetStrengthenData(int itemId, int lv, int playerId)
    {
        if (_strengthenDataDict == null)
        {
            Load();
        }

        foreach (ConfigStrengthenData data in _strengthenDataDict.Values)
        {
            if (data.item_id == itemId && data.lv == lv && data.job == playerId)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Every level row of the player's prop.
    /// </summary>
    public static List<ConfigStrengthenData> GetStrengthenDataByItemId(int itemId, int playerId)
    {
        if (_strengthenDataDict == null)
        {
            Load();
        }

        List<ConfigStrengthenData> list = new List<ConfigStrengthenData>();
        foreach (ConfigStrengthenData data in _strengthenDataDict.Values)
        {
            if (data.item_id == itemId && data.job == playerId)
            {
                list.Add(data);
            }
        }
        return list;
    }

    /// <summary>
    /// The number of props the player can strengthen; fills StrengthenPropIdList with them.
    /// </summary>
    public static int GetStrengthenDataCount(int playerId)
    {
        if (_strengthenDataDict == null)
        {
            Load();
        }

        StrengthenPropIdList.Clear();
        foreach (ConfigStrengthenData data in _strengthenDataDict.Values)
        {
            if (data.job == playerId && !StrengthenPropIdList.Contains(data.item_id))
            {
                StrengthenPropIdList.Add(data.item_id);
            }
        }
        return StrengthenPropIdList.Count;
    }

    public static void Load()
    {
        if (_strengthenDataDict == null)
        {
            ConfigStrengthenData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigStrengthenData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("强化表为null。");
            }
        }
    }
}
