/*
 * Draws a reward record for a given item type. GetTreasureBoxTypeByWeight first calls
 * GetDatasByType, which copies every reward record with that item_type into the shared static
 * list. It then picks one record with odds proportional to weight + 1 and returns the whole
 * record, so the caller gets its item_id and num. Records are read from ConfigManager when first
 * needed and stored by id, and a repeated id keeps the last record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

public class ConfigTreasureboxRewardData : ConfigBase
{
    public int id;
    public int item_type;
    public int item_id;
    public int num;
    public int weight;
}

/// <summary>
/// 宝箱奖励信息配置数据
/// </summary>
public class ConfigTreasureboxRewardDataMgr
{

    /// <summary>
    /// Filled by GetDatasByType and read immediately afterwards by GetTreasureBoxTypeByWeight.
    /// </summary>
    private static List<ConfigTreasureboxRewardData> _treasureBoxList = new List<ConfigTreasureboxRewardData>();

    static Dictionary<int, ConfigTreasureboxRewardData> _treasureBoxDataDict;
    /// <summary>
    /// 添加一条数据
    /// </summary>
    public static void Add(ConfigTreasureboxRewardData data)
    {
        if (null == _treasureBoxDataDict)
        {
            _treasureBoxDataDict = new Dictionary<int, ConfigTreasureboxRewardData>();
        }

        // A repeated id replaces the earlier record.
        if (_treasureBoxDataDict.ContainsKey(data.id))
        {
            _treasureBoxDataDict[data.id] = data;
        }
        else
        {
            _treasureBoxDataDict.Add(data.id, data);
        }
    }

    /// <summary>
    /// 获取一条数据
    /// </summary>
    public static ConfigTreasureboxRewardData Get(int id)
    {
        if (null == _treasureBoxDataDict)
        {
            Load();
        }

        if (_treasureBoxDataDict.ContainsKey(id))
        {
            return _treasureBoxDataDict[id];
        }

        return null;
    }


    /// <summary>
    /// Returns nothing. Its only result is the refilled _treasureBoxList holding the records whose
    /// item_type matches.
    /// </summary>
    public static void GetDatasByType(int itemType)
    {
        if (null == _treasureBoxDataDict)
        {
            Load();
        }
        List<ConfigTreasureboxRewardData> boxDatas = new List<ConfigTreasureboxRewardData>(_treasureBoxDataDict.Values);
        // Clearing after the values are copied is harmless, because boxDatas is a separate list.
        _treasureBoxList.Clear();
        for (int i = 0; i < boxDatas.Count; i++)
        {
            if (boxDatas[i].item_type == itemType)
            {
                _treasureBoxList.Add(boxDatas[i]);
            }
        }
    }


    /// <summary>
    /// 权重的值越大概率越大
    /// </summary>
    public static ConfigTreasureboxRewardData GetTreasureBoxTypeByWeight(int itemType)
    {
        GetDatasByType(itemType);

        // Copies the filtered list so the draw works on a fixed snapshot.
        List<ConfigTreasureboxRewardData> boxDatas = new List<ConfigTreasureboxRewardData>(_treasureBoxList);
        int weightSum = 0; //总分值
        for (int i = 0; i < boxDatas.Count; i++)
        {
            Logger.Debug("boxDatas[" + i + "] id == " + boxDatas[i].id  + " weight = " + boxDatas[i].weight);
            // The + 1 gives zero-weight rewards a share of 1, so they are never excluded.
            weightSum += (boxDatas[i].weight + 1);
        }
      
       
        //排序
        System.Random rd = new System.Random(GetRandomSeed());
        List<KeyValuePair<int, int>> kvpList = new List<KeyValuePair<int, int>>();

        int pick = rd.Next(0, weightSum);
        int cumulative = 0;
        for (int i = 0; i < boxDatas.Count; i++)
        {
            // One draw below the total; the reward whose weight+1 band holds it scores 1,
            // the rest score 0.
            int before = cumulative;
            // Worked example: weights 1 and 3 give bands from 0 to 1 and from 2 to 5, with a total
            // of 6. A pick of 4 falls in the second band, so that reward scores 1.
            cumulative += boxDatas[i].weight + 1;
            int score = (pick >= before && pick < cumulative) ? 1 : 0;
            kvpList.Add(new KeyValuePair<int, int>(i, score));
        }
        // Sorts by score, highest first. The bands cover the draw range without gaps or overlap,
        // so exactly one entry scores 1 and it ends up first.
        kvpList.Sort(delegate(KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2)
        {
            return kvp2.Value - kvp1.Value;
        });

        //业务
        List<ConfigTreasureboxRewardData> newData = new List<ConfigTreasureboxRewardData>();
        // Takes only the top entry, the one reward whose band held the draw.
        for (int i = 0; i < 1; i++)//选取前1个
        {
            ConfigTreasureboxRewardData data = boxDatas[kvpList[i].Key];
            newData.Add(data);
        }

        // Returns the whole record, unlike the box manager, which returns only item_type.
        return newData[0];
    }
    /// <summary>
    /// Builds an Int32 seed from four cryptographic random bytes. It may be negative, and
    /// System.Random accepts any int.
    /// </summary>
    static int GetRandomSeed()
    {
        byte[] bytes = new byte[4];
        System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
        rng.GetBytes(bytes);
        return BitConverter.ToInt32(bytes, 0);
    }


    /// <summary>
    /// 读取宝箱奖励数据
    /// </summary>
    public static void Load()
    {
        // Fills the cache only while it is null, and otherwise does nothing. Missing data only
        // logs.
        if (null == _treasureBoxDataDict)
        {
            ConfigTreasureboxRewardData[] treasureBoxDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTreasureboxRewardData>();
            if (null != treasureBoxDatas && treasureBoxDatas.Length > 0)
            {
                for (int i = 0; i < treasureBoxDatas.Length; i++)
                {
                    Add(treasureBoxDatas[i]);
                }
            }
            else
            {
                Logger.Debug("宝箱奖励信息配置表数据为null。");
            }
        }
    }
}
