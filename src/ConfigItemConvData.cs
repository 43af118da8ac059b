/*
 * Holds item conversion rows and an id lookup over them. ConfigItemConvDataMgr fills its
 * dictionary from ConfigManager the first time Get finds it unset. GetConvPosList turns a row's
 * pos text into a list of offset vectors.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品转换表: what a converted item turns into, and where the new items go.
/// </summary>
public class ConfigItemConvData : ConfigBase
{
    public int id;
    public int item_id;
    public float scale;
    /// <summary>Offsets from the converted item, "x,y,z;x,y,z".</summary>
    public string pos;

    public List<Vector3> GetConvPosList()
    {
        List<Vector3> posList = new List<Vector3>();
        if (string.IsNullOrEmpty(pos))
        {
            // An empty or null pos gives an empty list rather than null.
            return posList;
        }

        // "1,0,2;-1,0,2" gives (1,0,2) and (-1,0,2). Each part needs three numbers, which
        // float.Parse reads in the current culture.
        string[] points = pos.Split(';');
        for (int i = 0; i < points.Length; i++)
        {
            string[] xyz = points[i].Split(',');
            posList.Add(new Vector3(float.Parse(xyz[0]), float.Parse(xyz[1]), float.Parse(xyz[2])));
        }
        return posList;
    }
}

public static class ConfigItemConvDataMgr
{
    private static Dictionary<int, ConfigItemConvData> _itemConvDataDict;

    public static void Add(ConfigItemConvData data)
    {
        if (_itemConvDataDict == null)
        {
            _itemConvDataDict = new Dictionary<int, ConfigItemConvData>();
        }

        // A later row with the same id replaces the earlier one.
        if (_itemConvDataDict.ContainsKey(data.id))
        {
            _itemConvDataDict[data.id] = data;
        }
        else
        {
            _itemConvDataDict.Add(data.id, data);
        }
    }

    public static ConfigItemConvData Get(int id)
    {
        if (_itemConvDataDict == null)
        {
            Load();
        }

        if (_itemConvDataDict.ContainsKey(id))
        {
            return _itemConvDataDict[id];
        }
        return null;
    }

    public static void Load()
    {
        // Filling happens only while the dictionary is unset, so repeated calls after a fill do
        // nothing.
        if (_itemConvDataDict == null)
        {
            ConfigItemConvData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemConvData>();
            // A missing or empty table is only logged, and no dictionary is created.
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("物品转换表数据为null");
            }
        }
    }
}
