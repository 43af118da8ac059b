/*
 * Holds one dungeon level row and parses its JSON text columns. Init turns star_1..star_3 into
 * three Conditions (objective type, arguments, complete value). It reads the reward_first,
 * reward_other and reward_fail arrays from star_1 into reward lists, and reads base and delta
 * speed from speed. The per-star text getters pick the description, target or target_des column
 * for a star index and fill it with that star's condition arguments through string.Format. Scene
 * lookups parse the scenes JSON on each call. Init must run before any method that reads m_conds
 * or m_reward; ConfigDungeonDataMgr.Load calls it for each row.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigDungeonData : ConfigBase
{
    /// <summary>
    /// One star's objective. arg1 and arg2 come from objective_args. completeValue is the argument
    /// used as the goal: arg2 for Pickup_item, and arg1 for the other types handled in
    /// InitConditionCompleteValue.
    /// </summary>
    public class Condition
    {
        public ObjectiveTypes type;
        public int arg1;
        public int arg2;
        public int completeValue;
    }

    public struct CostStruct
    {
        public int type;
        public int num;
    }

    /// <summary>
    /// Each value is an index into m_reward. The order matches rewardTypeString in InitRewardList:
    /// reward_first, reward_other, reward_fail.
    /// </summary>
    public enum RewardType
    {
        FirstSuccess = 0,
        NormalSuccess,
        Failed,
    }
    public enum InforType
    {
        Description = 0,
        TargetDes,
    }

    /// <summary>
    /// One reward entry, filled from the base_id and num fields of a reward JSON object.
    /// </summary>
    public struct Reward
    {
        public int item_id;
        public int count;
    }

    public int id;
    public int category_id;
    public int type;
    public int next_id;
    public string name;
    public int block;

    public int title;
    public string star_1;
    public string description_1;
    public string target_1;
    public string target_des_1;

    public string star_2;
    public string description_2;
    public string target_2;
    public string target_des_2;

    public string star_3;
    public string description_3;
    public string target_3;
    public string target_des_3;

    public string scenes;
    public string speed;
    public int recommend_tili;

    public string[] music;
    public float map_lenth;
    public int open;
    public int use_flag;

    public int[] tip_ids;
    public int bigdunzi;
    public string icon_1;
    public string icon_2;
    public string icon_3;
    public string revive_desc;

    /// <summary>
    /// Three slots, one per star, with index 0 holding star_1. Every per-star getter indexes this
    /// array by a zero-based star index.
    /// </summary>
    private Condition[] m_conds = new Condition[3];
    private float m_base_speed;
    private float m_delta_speed;
    /// <summary>
    /// Three lists indexed by RewardType, created and filled by InitRewardList.
    /// </summary>
    private List<Reward>[] m_reward = new List<Reward>[3];

    /// <summary>
    /// Returns the internal array itself, so a caller's changes to a Condition change this row.
    /// </summary>
    public Condition[] Conds
    {
        get
        {
            return m_conds;
        }
    }

    public List<Reward>[] Rewards
    {
        get
        {
            return m_reward;
        }
    }

    public float BaseSpeed
    {
        get
        {
            return m_base_speed;
        }
    }

    public float DeltaSpeed
    {
        get
        {
            return m_delta_speed;
        }
    }

    /// <summary>
    /// Conditions, rewards and the two speeds are parsed independently of one another. Each speed
    /// is parsed once here and cached for BaseSpeed and DeltaSpeed.
    /// </summary>
    public void Init()
    {
        InitConditions();
        InitRewardList();
        m_base_speed = GetBaseSpeedInternal();
        m_delta_speed = GetDeltaSpeedInternal();
    }

    /// <summary>
    /// Takes a zero-based star index. Unlike the other per-star getters, it returns null for an
    /// index outside 0..2 instead of throwing.
    /// </summary>
    public Condition GetConditionByStar(int star)
    {
        if (star >= m_conds.Length || star < 0)
        {
            return null;
        }

        return m_conds[star];
    }

    /// <summary>
    /// Has no range check. The enum value is used directly as the index into m_reward.
    /// </summary>
    public List<Reward> GetReward(RewardType rewardType)
    {
        return m_reward[(int)rewardType];
    }

    /// <summary>
    /// Maps Terrain, Rainbow and Boss to the keys sid1, sid2 and sid3 in the scenes JSON. With
    /// scenes {"sid1":"12"}, Terrain returns 12. Any other type, a missing key or a non-numeric
    /// value returns 0.
    /// </summary>
    public int GetSceneByType(SceneController.Types type)
    {
        string key = string.Empty;
        switch (type)
        {
            case SceneController.Types.Terrain:
                key = "sid1";
                break;
            case SceneController.Types.Rainbow:
                key = "sid2";
                break;
            case SceneController.Types.Boss:
                key = "sid3";
                break;
            default:
                return 0;
        }
        IJSonObject scenesJson = new JSonReader().ReadAsJSonObject(scenes);
        if (scenesJson.Contains(key))
        {
            int sceneId = 0;
            int.TryParse(scenesJson[key].StringValue, out sceneId);
            return sceneId;
        }

        return 0;
    }

    /// <summary>
    /// Reverse of GetSceneByType: the "start" value names a scene key. {"start":"sid2"} returns
    /// Rainbow, and a missing or unknown value returns None.
    /// </summary>
    public SceneController.Types GetStartScene()
    {
        string sceneIdString = string.Empty;
        IJSonObject sceneJson = new JSonReader().ReadAsJSonObject(scenes);
        if (sceneJson.Contains("start"))
        {
            sceneIdString = sceneJson["start"].StringValue;
        }

        switch (sceneIdString)
        {
            case "sid1":
                return SceneController.Types.Terrain;
            case "sid2":
                return SceneController.Types.Rainbow;
            case "sid3":
                return SceneController.Types.Boss;
            default:
                return SceneController.Types.None;
        }
    }

    /// <summary>
    /// Takes a zero-based star index. Indexes other than 0..2 return an empty string.
    /// </summary>
    public string GetIcon(int starIndex)
    {
        switch (starIndex)
        {
            case 0:
                return icon_1;
            case 1:
                return icon_2;
            case 2:
                return icon_3;
        }
        return string.Empty;
    }

    /// <summary>
    /// Picks the star's description template, then fills it with the condition arguments. With
    /// description "Fly {0} m" and a Fly_distance arg1 of 500, the result is "Fly 500 m". For
    /// Pickup_item, {0} is the name of the item whose id is arg1, taken from ConfigItemDataMgr.
    /// Objective types not listed return an empty string. An index outside 0..2 throws when m_conds
    /// is indexed.
    /// </summary>
    public string GetDescription(int starIndex)
    {
        string des = string.Empty;
        string description = string.Empty;
        switch (starIndex)
        {
            case 0:
                {
                    description = description_1;
                }
                break;
            case 1:
                {
                    description = description_2;
                }
                break;
            case 2:
                {
                    description = description_3;
                }
                break;
        }
        switch (m_conds[starIndex].type)
        {
            case ObjectiveTypes.Fly_distance:
                {
                    des = string.Format(description, m_conds[starIndex].arg1);
                }
                break;
            case ObjectiveTypes.Fly_distance_time:
                {
                    des = string.Format(description, m_conds[starIndex].arg1, m_conds[starIndex].arg2);
                }
                break;
            case ObjectiveTypes.Fly_distance_oil:
                {
                    des = string.Format(description, m_conds[starIndex].arg1, m_conds[starIndex].arg2);
                }
                break;
            case ObjectiveTypes.Pickup_item:
                {
                    des = string.Format(description, ConfigItemDataMgr.Get(m_conds[starIndex].arg1).name, m_conds[starIndex].arg2);
                }
                break;
            case ObjectiveTypes.Overtake_times:
                {
                    des = string.Format(description, m_conds[starIndex].arg1);
                }
                break;
            case ObjectiveTypes.Score:
                {
                    des = string.Format(description, m_conds[starIndex].arg1);
                }
                break;
            case ObjectiveTypes.Knocktimes:
                {
                    des = string.Format(description, m_conds[starIndex].arg1);
                }
                break;
        }

        return des;
    }

    /// <summary>
    /// Uses the same choice as completeValue: arg2 for Pickup_item and arg1 for the other listed
    /// types. Unlisted types return 0.
    /// </summary>
    public int GetTargetNum(int starIndex)
    {
        switch (m_conds[starIndex].type)
        {
            case ObjectiveTypes.Fly_distance:
                {
                    return m_conds[starIndex].arg1;
                }
            case ObjectiveTypes.Fly_distance_time:
                {
                    return m_conds[starIndex].arg1;
                }
            case ObjectiveTypes.Fly_distance_oil:
                {
                    return m_conds[starIndex].arg1;
                }
            case ObjectiveTypes.Pickup_item:
                {
                    return m_conds[starIndex].arg2;
                }
            case ObjectiveTypes.Overtake_times:
                {
                    return m_conds[starIndex].arg1;
                }
            case ObjectiveTypes.Score:
                {
                    return m_conds[starIndex].arg1;
                }
            case ObjectiveTypes.Knocktimes:
                {
                    return m_conds[starIndex].arg1;
                }
        }
        return 0;
    }

    /// <summary>
    /// The Fly_distance and Score templates are returned unfilled. Time, oil and pickup targets
    /// fill {0} with arg2, while overtake and knock targets fill it with arg1.
    /// </summary>
    public string GetTarget(int starIndex)
    {
        string des = string.Empty;
        string target = string.Empty;
        switch (starIndex)
        {
            case 0:
                {
                    target = target_1;
                }
                break;
            case 1:
                {
                    target = target_2;
                }
                break;
            case 2:
                {
                    target = target_3;
                }
                break;
        }
        switch (m_conds[starIndex].type)
        {
            case ObjectiveTypes.Fly_distance:
                {
                    des = target;
                }
                break;
            case ObjectiveTypes.Fly_distance_time:
                {
                    des = string.Format(target, m_conds[starIndex].arg2);
                }
                break;
            case ObjectiveTypes.Fly_distance_oil:
                {
                    des = string.Format(target, m_conds[starIndex].arg2);
                }
                break;
            case ObjectiveTypes.Pickup_item:
                {
                    des = string.Format(target, m_conds[starIndex].arg2);
                }
                break;
            case ObjectiveTypes.Overtake_times:
                {
                    des = string.Format(target, m_conds[starIndex].arg1);
                }
                break;
            case ObjectiveTypes.Score:
                {
                    des = target;
                }
                break;
            case ObjectiveTypes.Knocktimes:
                {
                    des = string.Format(target, m_conds[starIndex].arg1);
                }
                break;
        }

        return des;
    }

    /// <summary>
    /// The template's placeholders are {0} = arg1, {1} = arg2 and {2} = progress. For Knocktimes,
    /// {2} is the number remaining rather than curNum, clamped at 0. With arg1 3, curNum 1 gives 2
    /// and curNum 5 gives 0.
    /// </summary>
    public string GetTargetDes(int starIndex, int curNum)
    {
        string des = string.Empty;
        string targetDes = string.Empty;
        int nextNum;
        switch (starIndex)
        {
            case 0:
                {
                    targetDes = target_des_1;
                }
                break;
            case 1:
                {
                    targetDes = target_des_2;
                }
                break;
            case 2:
                {
                    targetDes = target_des_3;
                }
                break;
        }
        switch (m_conds[starIndex].type)
        {
            case ObjectiveTypes.Fly_distance:
            case ObjectiveTypes.Fly_distance_time:
            case ObjectiveTypes.Fly_distance_oil:
            case ObjectiveTypes.Pickup_item:
            case ObjectiveTypes.Overtake_times:
            case ObjectiveTypes.Score:
                {
                    des = string.Format(targetDes, m_conds[starIndex].arg1, m_conds[starIndex].arg2, curNum);
                }
                break;
            case ObjectiveTypes.Knocktimes:
                {
                    nextNum = m_conds[starIndex].arg1 - curNum;
                    nextNum = Mathf.Max(nextNum, 0);
                    des = string.Format(targetDes, m_conds[starIndex].arg1, m_conds[starIndex].arg2, nextNum);
                }
                break;
        }

        return des;
    }

    /// <summary>
    /// Each Condition object is created before its JSON is read, so no slot is left null after this
    /// runs.
    /// </summary>
    private void InitConditions()
    {
        for (int i = 0; i < m_conds.Length; i++)
        {
            m_conds[i] = new Condition();
            string conditionString = string.Empty;
            switch (i)
            {
                case 0:
                    conditionString = star_1;
                    break;
                case 1:
                    conditionString = star_2;
                    break;
                case 2:
                    conditionString = star_3;
                    break;
                default:
                    Logger.Error(string.Format("ConfigDungeonData : {0}的第{1}目标个数配置错误", id, i));
                    continue;
            }

            IJSonObject conditionJson = new JSonReader().ReadAsJSonObject(conditionString);
            m_conds[i].type = (ObjectiveTypes)conditionJson["objective_type"].Int32Value;
            // Without objective_args, both arguments stay 0. A single argument sets arg2 to 0.
            // Otherwise only the first two elements are read.
            if (conditionJson.Contains("objective_args"))
            {
                if (conditionJson["objective_args"].Count == 1)
                {
                    m_conds[i].arg1 = conditionJson["objective_args"][0].Int32Value;
                    m_conds[i].arg2 = 0;
                }
                else
                {
                    m_conds[i].arg1 = conditionJson["objective_args"][0].Int32Value;
                    m_conds[i].arg2 = conditionJson["objective_args"][1].Int32Value;
                }
            }
            
            // Runs after the arguments are set, because completeValue is copied from arg1 or arg2.
            InitConditionCompleteValue(m_conds[i]);
        }
    }

    /// <summary>
    /// Reads the rewards from the star_1 JSON. Each of the three lists is created even when its key
    /// is absent, so after Init GetReward returns an empty list rather than null.
    /// </summary>
    private void InitRewardList()
    {
        string[] rewardTypeString = new string[]
        {
            "reward_first",
            "reward_other",
            "reward_fail"
        };

        IJSonObject rewardJson = new JSonReader().ReadAsJSonObject(star_1);
        for (int i = 0; i < m_reward.Length; i++)
        {
            m_reward[i] = new List<Reward>();
            if (!rewardJson.Contains(rewardTypeString[i]))
            {
                continue;
            }
            IJSonObject rewardArray = rewardJson[rewardTypeString[i]];
            for (int j = 0; j < rewardArray.Count; j++)
            {
                Reward reward = new Reward();
                reward.item_id = rewardArray[j]["base_id"].Int32Value;
                reward.count = rewardArray[j]["num"].Int32Value;
                m_reward[i].Add(reward);
            }
        }
    }

    /// <summary>
    /// Reads "base" as a string and parses it: {"base":"10.5"} gives 10.5. A missing key or
    /// unparsable text gives 0.
    /// </summary>
    private float GetBaseSpeedInternal()
    {
        float baseSpeed = 0.0f;
        IJSonObject speedJson = new JSonReader().ReadAsJSonObject(speed);
        if (speedJson.Contains("base"))
        {
            float.TryParse(speedJson["base"].StringValue, out baseSpeed);
        }
        return baseSpeed;
    }

    /// <summary>
    /// Works the same way as GetBaseSpeedInternal, reading the "delta" key instead.
    /// </summary>
    private float GetDeltaSpeedInternal()
    {
        float deltaSpeed = 0.0f;
        IJSonObject speedJson = new JSonReader().ReadAsJSonObject(speed);
        if (speedJson.Contains("delta"))
        {
            float.TryParse(speedJson["delta"].StringValue, out deltaSpeed);
        }
        return deltaSpeed;
    }

    /// <summary>
    /// Objective types not listed leave completeValue at its default of 0.
    /// </summary>
    private void InitConditionCompleteValue(Condition targetCondition)
    {
        if (targetCondition == null)
        {
            return;
        }
        switch (targetCondition.type)
        {
            case ObjectiveTypes.Fly_distance:
                {
                    targetCondition.completeValue = targetCondition.arg1;
                }
                break;
            case ObjectiveTypes.Fly_distance_time:
                {
                    targetCondition.completeValue = targetCondition.arg1;
                }
                break;
            case ObjectiveTypes.Fly_distance_oil:
                {
                    targetCondition.completeValue = targetCondition.arg1;
                }
                break;
            case ObjectiveTypes.Pickup_item:
                {
                    targetCondition.completeValue = targetCondition.arg2;
                }
                break;
            case ObjectiveTypes.Overtake_times:
                {
                    targetCondition.completeValue = targetCondition.arg1;
                }
                break;
            case ObjectiveTypes.Score:
                {
                    targetCondition.completeValue = targetCondition.arg1;
                }
                break;
            case ObjectiveTypes.Knocktimes:
                {
                    targetCondition.completeValue = targetCondition.arg1;
                }
                break;
        }
    }
}
