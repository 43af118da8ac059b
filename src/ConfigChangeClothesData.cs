/*
 * Holds outfit rows of the change-clothes table and two static indexes built from them. One is
 * keyed by row id; the other lists, for each player id, the outfit numbers that player has. Row
 * ids pack both values as playerId*100 + which, so Add splits each id to fill the second index and
 * Get(playerId, which) rebuilds it. Load calls Init on each row, which spreads the parallel type
 * and value arrays into a fixed property table that HasProps and GetProps read. The gold and score
 * helpers and the buy-way filter are lookups built on these pieces.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class ConfigChangeClothesData : ConfigBase
{
    /// <summary>
    /// The buyway column's values 0 to 4 map onto these members in declaration order; any other
    /// value casts to an unnamed BuyWay that matches no member.
    /// </summary>
    public enum BuyWay
    {
        Default = 0,  //默认
        Gold,//金币购买
        Diamond,//钻石购买
        Rmb,//人民币购买
        Dungeon,//副本获得
    }

    public int id;
    public int buyway;
    public int buyvalue;
    public string name;
    public string icon;
    public int[] type;
    public int[] value;
    public string desc;
    /// <summary>
    /// Ten slots indexed by property number; a slot the row does not set stays 0, and HasProps
    /// reads 0 as absent.
    /// </summary>
    public int[] clothesProps = new int[10];

    /// <summary>
    /// type[i] names a slot and value[i] its amount, so type {2,5} with value {10,3} sets slot 2 to
    /// 10 and slot 5 to 3. Both arrays must be the same length and every type below 10; a repeated
    /// type keeps the later value.
    /// </summary>
    public void Init()
    {
        // Zeroing first means calling Init again keeps no slots from before.
        for (int i = 0; i < clothesProps.Length; ++i)
        {
            clothesProps[i] = 0;
        }
        for (int i = 0; i < type.Length; ++i)
        {
            clothesProps[type[i]] = value[i];
        }
    }

    public BuyWay GetBuyWay()
    {
        return (BuyWay)buyway;
    }

    /// <summary>
    /// The enum is cast straight to a slot index, so its value must be below 10.
    /// </summary>
    public bool HasProps(ClothesProps cp)
    {
        return clothesProps[(int)cp] != 0;
    }

    public int GetProps(ClothesProps cp)
    {
        return clothesProps[(int)cp];
    }
}

/// <summary>
/// 角色换装数据管理
/// </summary>
public static class ConfigChangeClothesDataMgr
{
    private static Dictionary<int, ConfigChangeClothesData> _changeClothesDataDict;
    /// <summary>
    /// Created up front, unlike the id index, and filled only through Add.
    /// </summary>
    private static Dictionary<int, List<int>> _changeClothes = new Dictionary<int, List<int>>();

    public static void Add(ConfigChangeClothesData data)
    {
        if (_changeClothesDataDict == null)
        {
            _changeClothesDataDict = new Dictionary<int, ConfigChangeClothesData>();
        }
        if (_changeClothesDataDict.ContainsKey(data.id))
        {
            _changeClothesDataDict[data.id] = data;
        }
        else
        {
            _changeClothesDataDict.Add(data.id, data);
        }

        // Example: id 10305 gives player 103 and which 5; the encoding limits which to 0-99.
        int playerId = data.id / 100;
        int which = data.id % 100;

        if (!_changeClothes.ContainsKey(playerId))
        {
            _changeClothes[playerId] = new List<int>();
        }
        // The Contains check keeps a which from being listed twice when a row with the same id is
        // replaced.
        if (!_changeClothes[playerId].Contains(which))
        {
            _changeClothes[playerId].Add(which);
        }
    }
    /// <summary>
    /// 通过ID获取该数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static ConfigChangeClothesData Get(int id)
    {
        if (_changeClothesDataDict == null)
        {
            Load();
        }
        if (_changeClothesDataDict.ContainsKey(id))
        {
            return _changeClothesDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// 通过角色ID和which获取配置文件
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="which"></param>
    /// <returns></returns>
    public static ConfigChangeClothesData Get(int playerId, int which)
    {
        if (_changeClothesDataDict == null)
        {
            Load();
        }
        // Rebuilds the packed id, e.g. player 103 and which 5 give 10305.
        int id = playerId * 100 + which;
        if (_changeClothesDataDict.ContainsKey(id))
        {
            return _changeClothesDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// 获取一个英雄所有换装数据配置
    /// </summary>
    /// <param name="playerId"></param>
    /// <returns></returns>
    public static List<int> GetAllClothes(int playerId)
    {
        if (_changeClothesDataDict == null)
        {
            Load();
        }
        // A known player gets the stored list itself, not a copy, so changes by the caller alter
        // the index; an unknown player gets a new empty list.
        if (!_changeClothes.ContainsKey(playerId))
        {
            return new List<int>();
        }
        return _changeClothes[playerId];
    }


    /// <summary>
    /// 获取一个换装增加的金币获取量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static int GetClothesAddGoldById(int id)
    {
        int value = 0;
        Logger.Debug("id = " + id);
        // An unknown id leaves value at 0, since Get then returns null.
        ConfigChangeClothesData data = ConfigChangeClothesDataMgr.Get(id);
        if (data != null)
        {
            value = data.GetProps(ClothesProps.Props_GoldAdd);
        }
        return value;
    }

    /// <summary>
    /// 获取一个换装增加的成绩加成
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static int GetClothesAddScoreById(int id)
    {
        int value = 0;
        // Like the gold helper, an unknown id yields 0.
        ConfigChangeClothesData data = ConfigChangeClothesDataMgr.Get(id);
        if (data != null)
        {
            value = data.GetProps(ClothesProps.Props_ScoreAdd);
        }

        return value;

    }

    /// <summary>
    /// 按照购买方式获取一个英雄所有配表数据
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="buyWay"></param>
    /// <returns></returns>
    public static List<int> GetAllClothes(int playerId,ConfigChangeClothesData.BuyWay buyWay)
    {
        if (_changeClothesDataDict == null)
        {
            Load();
        }
        if (!_changeClothes.ContainsKey(playerId))
        {
            return new List<int>();
        }
        // Builds a new list of the player's outfit numbers, in the order Add recorded them, whose
        // row has the given buy way. Example: outfits 1 (buyway 1) and 2 (buyway 2) queried for
        // Gold yield {1}.
        List<int> lis = new List<int>();
        List<int> arr = _changeClothes[playerId];
        for (int i = 0; i < arr.Count; ++i)
        {
            int which = arr[i];
            ConfigChangeClothesData config = ConfigChangeClothesDataMgr.Get(playerId, which);
            if (config.GetBuyWay() == buyWay)
            {
                lis.Add(which);
            }
        }

        return lis;
    }

    /// <summary>
    /// 加载换装表格
    /// </summary>
    public static void Load()
    {
        // Loads only while the id index is null; an empty or null table is only logged.
        if (_changeClothesDataDict == null)
        {
            ConfigChangeClothesData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigChangeClothesData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    allData[i].Init();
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
