/*
 * Chooses a treasure box item type at the end of a run. GetTreasureBoxTypeByCondition filters the
 * box records, loaded when first needed, into the shared static _treasureBoxList according to each
 * record's condition_type. GetTreasureBoxTypeByWeight then draws one survivor with odds
 * proportional to weight + 1 and returns its item_type. Both methods use that shared list, so the
 * weight draw only sees what the most recent filter call left in it. Each draw seeds System.Random
 * with four bytes from RNGCryptoServiceProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

public class ConfigTreasureboxData : ConfigBase
{
    public int id;
    public int item_type;
    public int condition_type;
    public int condition;
    public int weight;
}

/// <summary>
/// 宝箱信息配置数据
/// </summary>
public class ConfigTreasureboxDataMgr
{

    /// <summary>
    /// Holds the candidates from the latest filter pass. GetTreasureBoxTypeByCondition clears it,
    /// refills it and then reads it through GetTreasureBoxTypeByWeight.
    /// </summary>
    private static List<ConfigTreasureboxData> _treasureBoxList = new List<ConfigTreasureboxData>();

    static Dictionary<int, ConfigTreasureboxData> _treasureBoxDataDict;

    private int item_type;

    /// <summary>
    /// 添加一条数据
    /// </summary>
    public static void Add(ConfigTreasureboxData data)
    {
        if (null == _treasureBoxDataDict)
        {
            _treasureBoxDataDict = new Dictionary<int, ConfigTreasureboxData>();
        }

        // A repeated id overwrites the earlier entry.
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
    public static ConfigTreasureboxData Get(int id)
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
    /// Walks a copy of all box records, keeps those whose condition passes for this run, and
    /// returns the weighted pick among them.
    /// </summary>
    public static int GetTreasureBoxTypeByCondition(int distance, int reviveNum, int socre)
    {
        if (null == _treasureBoxDataDict)
        {
            Load();
        }
        _treasureBoxList.Clear();
        List<ConfigTreasureboxData> boxDatas = new List<ConfigTreasureboxData>(_treasureBoxDataDict.Values);
        for (int i = 0; i < boxDatas.Count; i++)
        {
            // Condition types 1 to 3 apply only in infinite mode. Type 1 needs distance at least
            // condition, type 2 needs reviveNum below condition, and type 3 needs reviveNum at
            // least condition. For example, condition 500 with distance 600 keeps a type 1 box in
            // infinite mode and drops it otherwise.
            if (boxDatas[i].condition_type == 1)
            {
                if (Module<KupaoModeMgr>.Instance.infiniteMode && distance >= boxDatas[i].condition)
                {
                    _treasureBoxList.Add(boxDatas[i]);
                }
                else
                {
                    continue;
                }
            }
            else if (boxDatas[i].condition_type == 2)
            {
                if (Module<KupaoModeMgr>.Instance.infiniteMode && reviveNum < boxDatas[i].condition)
                {
                    _treasureBoxList.Add(boxDatas[i]);
                }
                else
                {
                    continue;
                }
            }
            else if (boxDatas[i].condition_type == 3)
            {
                if (Module<KupaoModeMgr>.Instance.infiniteMode && reviveNum >= boxDatas[i].condition)
                {
                    _treasureBoxList.Add(boxDatas[i]);
                }
                else
                {
                    continue;
                }
            }
            else if (boxDatas[i].condition_type == 4)
            {
                // Type 4 keeps the box only when GameData.HasPlayer returns false for the record's
                // condition value.
                if (!GameData.HasPlayer(boxDatas[i].condition))
                {
                    _treasureBoxList.Add(boxDatas[i]);
                }
                else
                {
                    continue;
                }
            }
            else
            {
                // Any other condition_type, including 0, adds the box with no check.
                _treasureBoxList.Add(boxDatas[i]);
            }
        }


        return GetTreasureBoxTypeByWeight();
    }


    /// <summary>
    /// 权重的值越大概率越大
    /// </summary>
    public static int GetTreasureBoxTypeByWeight()
    {
        // Works on a copy, so the draw reads a fixed snapshot of the candidates.
        List<ConfigTreasureboxData> boxDatas = new List<ConfigTreasureboxData>(_treasureBoxList);
        int weightSum = 0; //总分值
        for (int i = 0; i < boxDatas.Count; i++)
        {
            Logger.Debug("boxDatas[" + i + "] id == " + boxDatas[i].id + "type == " + boxDatas[i].item_type + " weight = " + boxDatas[i].weight);
            // Adding 1 gives a box with weight 0 a share of 1, so it can still be drawn.
            weightSum += (boxDatas[i].weight + 1);
        }

        //排序
        System.Random rd = new System.Random(GetRandomSeed());
        List<KeyValuePair<int, int>> kvpList = new List<KeyValuePair<int, int>>();
        // Random.Next(0, weightSum) returns a value from 0 up to weightSum minus 1, one slot per
        // unit of total share.
        int pick = rd.Next(0, weightSum);

        for (int i = 0; i < boxDatas.Count; i++)
        {
            // The box whose weight+1 span holds the draw scores 1, the rest 0, and the highest score
            // wins, so each box is chosen in proportion to weight+1.
            int score = (pick >= 0 && pick < boxDatas[i].weight + 1) ? 1 : 0;
            // Worked example: weights 2, 0 and 4 give spans 3, 1 and 5, totalling 9. With pick 3,
            // box 0 fails (3 is not below 3) and pick becomes 0. Box 1 holds it and scores 1, and
            // pick turns negative, so box 2 scores 0.
            pick -= boxDatas[i].weight + 1;
            kvpList.Add(new KeyValuePair<int, int>(i, score));
        }
        // Sorts by score, highest first. The spans split 0 to weightSum minus 1 without gaps, so
        // exactly one entry scores 1 and it lands at index 0.
        kvpList.Sort(delegate(KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2)
        {
            return kvp2.Value - kvp1.Value;
        });

        //业务
        List<ConfigTreasureboxData> newData = new List<ConfigTreasureboxData>();
        // Only the first sorted entry is taken, which is the single winning box.
        for (int i = 0; i < 1; i++)//选取前1个
        {
            ConfigTreasureboxData data = boxDatas[kvpList[i].Key];
            newData.Add(data);
        }
       
        // The result is the winner's item_type, not its id.
        return newData[0].item_type;
    }
    /// <summary>
    /// Packs four random bytes into an Int32, which may be negative. System.Random accepts any int
    /// seed.
    /// </summary>
    static int GetRandomSeed()
    {
        byte[] bytes = new byte[4];
        System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
        rng.GetBytes(bytes);
        return BitConverter.ToInt32(bytes, 0);
    }

    /// <summary>
    /// 对List集合随机排序
    /// </summary>
    public static List<T> RandomSortList<T>(List<T> ListT)
    {
        // Inserts each item at a random position among the Count + 1 slots of the list built so
        // far, which yields a random ordering. For [a, b], b goes before or after a with equal
        // odds. The input list is left unchanged.
        Random random = new Random();

        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            newList.Insert(random.Next(newList.Count + 1), item);
        }

        return newList;
    }



    /// <summary>
    /// 读取宝箱数据
    /// </summary>
    public static void Load()
    {
        // Loads only while the dictionary is null. A null or empty config just logs.
        if (null == _treasureBoxDataDict)
        {
            ConfigTreasureboxData[] treasureBoxDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTreasureboxData>();
            if (null != treasureBoxDatas && treasureBoxDatas.Length > 0)
            {
                for (int i = 0; i < treasureBoxDatas.Length; i++)
                {
                    Add(treasureBoxDatas[i]);
                }
            }
            else
            {
                Logger.Debug("宝箱信息配置表数据为null。");
            }
        }
    }
}
