using System.Collections.Generic;

/// <summary>
/// 签到奖励表: one row per sign-in day, from 1.
/// </summary>
public class ConfigLoginRewardData : ConfigBase
{
    public enum RewardType
    {
        Player = 1,
    }

    /// <summary>Sign-in day.</summary>
    public int id;
    /// <summary>RewardType; 0 for an item.</summary>
    public int type;
    public int item_id;
    public int item_num;
    /// <summary>Given instead when the player reward is already owned.</summary>
    public int new_id;
    public int new_num;
}

public static class ConfigLoginRewardDataMgr
{
    /// <summary>
    /// RewardWindow.Open types: SIGN for a sign-in reward, PURCHASE for a purchase. Player is the
    /// row type of a player reward.
    /// </summary>
    public enum RewardType
    {
        Player = 1,
        SIGN = 2,
        PURCHASE = 3,
    }

    public enum PriceType
    {
        PLAYER = 1,
    }

    private static Dictionary<int, ConfigLoginRewardData> _loginRewardDataDict;

    /// <summary>
    /// The number of sign-in days.
    /// </summary>
    public static int Count
    {
        get
        {
            if (_loginRewardDataDict == null)
            {
                Load();
            }
            return _loginRewardDataDict.Count;
        }
    }

    public static void Add(ConfigLoginRewardData data)
    {
        if (_loginRewardDataDict == null)
        {
            _loginRewardDataDict = new Dictionary<int, ConfigLoginRewardData>();
        }

        if (_loginRewardDataDict.ContainsKey(data.id))
        {
            _loginRewardDataDict[data.id] = data;
        }
        else
        {
            _loginRewardDataDict.Add(data.id, data);
        }
    }

    public static ConfigLoginRewardData Get(int day)
    {
        if (_loginRewardDataDict == null)
        {
            Load();
        }

        if (_loginRewardDataDict.ContainsKey(day))
        {
            return _loginRewardDataDict[day];
        }
        return null;
    }

    /// <summary>
    /// The days whose reward is a player.
    /// </summary>
    public static List<ConfigLoginRewardData> GetPlayerOrPetReward()
    {
        if (_loginRewardDataDict == null)
        {
            Load();
        }

        List<ConfigLoginRewardData> list = new List<ConfigLoginRewardData>();
        foreach (ConfigLoginRewardData data in _loginRewardDataDict.Values)
        {
            if (data.type == (int)ConfigLoginRewardData.RewardType.Player)
            {
                list.Add(data);
            }
        }
        return list;
    }

    public static void Load()
    {
        if (_loginRewardDataDict == null)
        {
            ConfigLoginRewardData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigLoginRewardData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("签到奖励表为null。");
            }
        }
    }
}
