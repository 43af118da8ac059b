/*
 * Caches talent config records in a static dictionary keyed by id, which is filled from
 * ConfigManager the first time a lookup finds it null. Get, Loop, GetByJob and GetDataByJobAndType
 * each trigger Load in that case. Load passes every fetched record through Add, so a repeated id
 * keeps the last record. GetTalentGoldAdd and GetTalentScoreAdd find the record for a job with
 * type 1 or type 2. They return its bonus only once the player's level is above that record's
 * unlock level.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 天赋配置数据
/// </summary>
public static class ConfigTalentDataMgr
{
    /// <summary>
    /// Stays null until the first Add, and Load treats null as "not loaded yet".
    /// </summary>
    static Dictionary<int, ConfigTalentData> _talentDataDict;

    /// <summary>
    /// 添加一条数据
    /// </summary>
    public static void Add(ConfigTalentData data)
    {
        if (null == _talentDataDict)
        {
            _talentDataDict = new Dictionary<int, ConfigTalentData>();
        }

        // A repeated id replaces the stored record instead of throwing, so the last record read
        // for an id wins.
        if (_talentDataDict.ContainsKey(data.id))
        {
            _talentDataDict[data.id] = data;
        }
        else
        {
            _talentDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// 获取一条数据
    /// </summary>
    public static ConfigTalentData Get(int id)
    {
        if (null == _talentDataDict)
        {
            Load();
        }

        if (_talentDataDict.ContainsKey(id))
        {
            return _talentDataDict[id];
        }

        return null;
    }

    public static List<ConfigTalentData> GetByJob(int job)
    {
        List<ConfigTalentData> talentDataList = new List<ConfigTalentData>();
        // The callback always returns false, so Loop visits every record and collects all records
        // for the job, in dictionary enumeration order.
        Loop(delegate(ConfigTalentData csd)
        {
            if (csd.job == job)
            {
                talentDataList.Add(csd);
            }
            return false;
        });

        return talentDataList;
    }

    public static void Loop(Predicate<ConfigTalentData> func)
    {
        if (null == _talentDataDict)
        {
            Load();
        }

        foreach (KeyValuePair<int, ConfigTalentData> kvp in _talentDataDict)
        {
            // A true result from the predicate ends the walk early, which lets callers stop at the
            // first match.
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Takes type first and job second. It returns the first record matching both, in dictionary
    /// enumeration order, or null when none matches.
    /// </summary>
    public static ConfigTalentData GetDataByJobAndType(int type,int job)
    {
        if (_talentDataDict == null)
        {
            Load();
        }
        List<ConfigTalentData> datas = new List<ConfigTalentData>(_talentDataDict.Values);
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].type == type && datas[i].job == job)
            {
                return datas[i];
            }
        }
        return null;
    }

    public static float GetTalentGoldAdd(int playerId,int playerLv)
    {
        float goldAdd = 0.00f;
        ConfigTalentData data = GetDataByJobAndType(1, playerId);
        // The test is strict: with open_lv 10, level 10 gives 0 and level 11 gives the record's
        // values. The playerId argument is matched against the record's job field.
        if (null != data && data.open_lv < playerLv)
        {
            goldAdd = data.values;
        }

        return goldAdd;
    }

    public static float GetTalentScoreAdd(int playerId, int playerLv)
    {
        float scoreAdd = 0.00f;
        ConfigTalentData data = GetDataByJobAndType(2, playerId);
        if (null != data && data.open_lv < playerLv)
        {
            scoreAdd = data.values;
        }

        return scoreAdd;
    }
    /// <summary>
    /// 读取天赋数据
    /// </summary>
    public static void Load()
    {
        // Fills the cache only while the dictionary is null, so once any Add has created it, later
        // Load calls do nothing.
        if (null == _talentDataDict)
        {
            ConfigTalentData[] talentDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTalentData>();
            if (null != talentDatas && talentDatas.Length > 0)
            {
                for (int i = 0; i < talentDatas.Length; i++)
                {
                    Add(talentDatas[i]);
                }
            }
            else
            {
                Logger.Debug("配置表数据为null。");
            }
        }
    }
}
