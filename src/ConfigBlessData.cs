/*
 * Holds rows of the bless table, each tying an item id to a buff id with a weight, and a static
 * index of them keyed by row id. The index fills on first use when a lookup finds it null and
 * calls Load, which feeds every configured row through Add. Besides the plain id lookup,
 * GetRandomBuffIdByItemId picks one buff for an item by a weighted random draw over the rows that
 * share that item id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 祝福表
/// </summary>
public class ConfigBlessData:ConfigBase
{
    //字段定义
    public int id;
    public int item_id;
    public int buffId;
    public int weight;
}

/// <summary>
/// 祝福表管理
/// </summary>
public static class ConfigBlessDataMgr
{
    /// <summary>
    /// Null until the first Add or Load; Get and the random pick both load it on first use.
    /// </summary>
    private static Dictionary<int, ConfigBlessData> _blessDataDict;

    public static void Add(ConfigBlessData data)
    {
        if (_blessDataDict == null)
        {
            _blessDataDict = new Dictionary<int, ConfigBlessData>();
        }
        // Duplicate ids replace the earlier row.
        if (_blessDataDict.ContainsKey(data.id))
        {
            _blessDataDict[data.id] = data;
        }
        else
        {
            _blessDataDict.Add(data.id, data);
        }
    }
    /// <summary>
    /// 通过ID获取该数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static ConfigBlessData Get(int id)
    {
        if (_blessDataDict == null)
        {
            Load();
        }
        if (_blessDataDict.ContainsKey(id))
        {
            return _blessDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// Returns 0 when the item has no rows or all its weights are 0, since the loop then finds no
    /// row whose weight exceeds the draw.
    /// </summary>
    public static int GetRandomBuffIdByItemId(int itemId)
    {
        if (_blessDataDict == null)
        {
            Load();
        }
        // Copies the values so rows of other items can be dropped without touching the index;
        // walking backwards keeps RemoveAt from shifting rows not yet visited.
        List<ConfigBlessData> lis = new List<ConfigBlessData>(_blessDataDict.Values);
        int totalWeight = 0;
        for (int i = lis.Count - 1; i >= 0; --i)
        {
            if (lis[i].item_id == itemId)
            {
                totalWeight += lis[i].weight;
            }
            else
            {
                lis.RemoveAt(i);
            }
        }

        // The int overload excludes the upper bound, so the draw runs from 0 to totalWeight-1.
        // Example: weights 3 and 5 give a draw of 0..7; a draw of 4 fails 4<3, drops to 1, then
        // passes 1<5 and picks the second row, so each row wins in proportion to its weight.
        int randomWeight = UnityEngine.Random.Range(0, totalWeight);
        for (int i = 0; i < lis.Count; ++i)
        {
            if (randomWeight < lis[i].weight)
            {
                return lis[i].buffId;
            }

            randomWeight -= lis[i].weight;
        }

        return 0;
    }

    /// <summary>
    /// 加载祝福表格
    /// </summary>
    public static void Load()
    {
        if (_blessDataDict == null)
        {
            ConfigBlessData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigBlessData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("提示表为null。");
            }
        }
    }
}
