/*
 * Holds the lucky wheel slot rows and draws a slot by weight. ConfigLuckyWheelDataMgr fills an id
 * dictionary from ConfigManager when Get or GetRandomItem first finds it unset. GetRandomItem
 * chooses which weight column to use through GetWeight, sums it over all slots, rolls a number
 * below the sum and walks the slots subtracting weights until the roll falls inside one. Every
 * call scans all slots twice.
 */
using System.Collections.Generic;

/// <summary>
/// 转盘表: the 8 wheel slots (ids 1 to 8), with a draw weight for each kind of spin.
/// </summary>
public class ConfigLuckyWheelData : ConfigBase
{
    public int id;
    public int item_id;
    public int item_num;
    public int free_weight;
    public int quan_weight;
    public int quan_dozen_weight;
}

public static class ConfigLuckyWheelDataMgr
{
    /// <summary>
    /// Free: the timed free spin; Quan: a spin paid with a coupon; Quan_Dozen: every
    /// luckywheel_need_use_quan_times-th paid spin.
    /// </summary>
    public enum Flag
    {
        Free,
        Quan,
        Quan_Dozen,
    }

    private static Dictionary<int, ConfigLuckyWheelData> _luckyWheelDataDict;

    public static void Add(ConfigLuckyWheelData data)
    {
        if (_luckyWheelDataDict == null)
        {
            _luckyWheelDataDict = new Dictionary<int, ConfigLuckyWheelData>();
        }

        // A later row with the same id replaces the earlier one.
        if (_luckyWheelDataDict.ContainsKey(data.id))
        {
            _luckyWheelDataDict[data.id] = data;
        }
        else
        {
            _luckyWheelDataDict.Add(data.id, data);
        }
    }

    public static ConfigLuckyWheelData Get(int id)
    {
        if (_luckyWheelDataDict == null)
        {
            Load();
        }

        if (_luckyWheelDataDict.ContainsKey(id))
        {
            return _luckyWheelDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// Draws a slot id by the weights of this kind of spin; 0 when every weight is 0.
    /// </summary>
    public static int GetRandomItem(Flag flag)
    {
        if (_luckyWheelDataDict == null)
        {
            Load();
        }

        // Both loops walk this one list, so the running subtraction lines up with the same slot
        // order used for the total.
        List<ConfigLuckyWheelData> list = new List<ConfigLuckyWheelData>(_luckyWheelDataDict.Values);
        int totalWeight = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            totalWeight += GetWeight(list[i], flag);
        }

        // The integer Range excludes its upper bound, so the roll is 0 to total minus 1. With
        // weights 5, 3, 2 the total is 10, and a roll of 6 is first reduced by 5 to 1, which is
        // below 3, so the second slot wins.
        int randomWeight = UnityEngine.Random.Range(0, totalWeight);
        for (int i = 0; i < list.Count; ++i)
        {
            int weight = GetWeight(list[i], flag);
            // A zero-weight slot can never win, since no roll is below 0. When all weights are 0,
            // Range(0, 0) returns 0, nothing matches and the method falls through to 0.
            if (randomWeight < weight)
            {
                return list[i].id;
            }
            randomWeight -= weight;
        }
        return 0;
    }

    private static int GetWeight(ConfigLuckyWheelData data, Flag flag)
    {
        switch (flag)
        {
            case Flag.Quan:
                return data.quan_weight;
            case Flag.Quan_Dozen:
                return data.quan_dozen_weight;
            // Any flag other than Quan or Quan_Dozen uses the free spin weight.
            default:
                return data.free_weight;
        }
    }

    public static void Load()
    {
        // The dictionary is built only once; later calls keep the first rows read.
        if (_luckyWheelDataDict == null)
        {
            ConfigLuckyWheelData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigLuckyWheelData>();
            // An empty or missing table is only logged, leaving the dictionary unset.
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("转盘表为null。");
            }
        }
    }
}
