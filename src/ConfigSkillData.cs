using System.Collections.Generic;

/// <summary>
/// 技能表: one row per skill level; id = skill type * 100 + level.
/// </summary>
public class ConfigSkillData : ConfigBase
{
    public int id;
    /// <summary>The player id that has the skill.</summary>
    public int job;
    public string name;
    public string icon;
    /// <summary>Format text, {0} = the first buff's duration.</summary>
    public string desc;
    /// <summary>1: cast by the skill button.</summary>
    public int type;
    /// <summary>Skill.PassiveTypes</summary>
    public int passive_type;
    public int ui_pos;
    /// <summary>The player level from which the row applies.</summary>
    public int open_lv;
    public int[] buffs;
    /// <summary>0: every buff; 1: one of them at random.</summary>
    public int buff_flags;
    public float duration;
    public float cooldown;
    public string effect;
    public string snd;
}

public static class ConfigSkillDataMgr
{
    private static Dictionary<int, ConfigSkillData> _skillDataDict;

    public static void Add(ConfigSkillData data)
    {
        if (_skillDataDict == null)
        {
            _skillDataDict = new Dictionary<int, ConfigSkillData>();
        }

        if (_skillDataDict.ContainsKey(data.id))
        {
            _skillDataDict[data.id] = data;
        }
        else
        {
            _skillDataDict.Add(data.id, data);
        }
    }

    public static ConfigSkillData Get(int id)
    {
        if (_skillDataDict == null)
        {
            Load();
        }

        if (_skillDataDict.ContainsKey(id))
        {
            return _skillDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// Every level row of the player's skills, in table order.
    /// </summary>
    public static List<ConfigSkillData> GetByJob(int job)
    {
        if (_skillDataDict == null)
        {
            Load();
        }

        List<ConfigSkillData> list = new List<ConfigSkillData>();
        foreach (ConfigSkillData data in _skillDataDict.Values)
        {
            if (data.job == job)
            {
                list.Add(data);
            }
        }
        return list;
    }

    /// <summary>
    /// The row the player has at this level: the one with the highest open_lv not above it, or
    /// null.
    /// </summary>
    public static ConfigSkillData GetByJob_Lv(int job, int lv)
    {
        List<ConfigSkillData> list = GetByJob(job);
        ConfigSkillData skillData = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].open_lv <= lv && (skillData == null || list[i].open_lv > skillData.open_lv))
            {
                skillData = list[i];
            }
        }
        return skillData;
    }

    public static void Load()
    {
        if (_skillDataDict == null)
        {
            ConfigSkillData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigSkillData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("技能表为null。");
            }
        }
    }
}
