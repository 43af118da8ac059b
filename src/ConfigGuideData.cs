/*
 * Loads newbie-guide step rows, parses each row's skip condition from JSON, and keeps the rows in
 * a static dictionary filled lazily. ConfigGuideDataMgr.Load calls Init on every row before Add,
 * so ignore_id and ignore_count are set by the time any lookup returns a row. Add also tracks the
 * largest next_id seen, exposed as NewbieGuideCeilId.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigGuideData : ConfigBase
{
    public int id;
    public int next_id;
    public int record_id;
    public int record_id2;
    public int next_step_delay_time;
    public int player_can_move;
    public int type;
    public int condition;
    public int[] cond_value;
    public int ignore_type;
    public string ignore_value;
    public string trigger_wnd;
    public string trigger_func;
    public int trigger_type;
    public string mask;
    public string cursor;
    public string conversation;
    public float[] msg_tr;
    public string award;
    public int pause;
    public int ignore_id;
    public int ignore_count;

    /// <summary>
    /// Turns the ignore_value JSON into ignore_count from its num key and ignore_id from a key
    /// chosen by ignore_type: role_id for 1 and 4, base_id for 2 and 5, level_id for 3. For
    /// example, ignore_type 3 with {"num":2,"level_id":5} gives count 2 and id 5. An ignore_type
    /// outside 1 to 6 is reset to 0 and nothing is parsed.
    /// </summary>
    public void Init()
    {
        if(ignore_type<=0 || ignore_type>6)
        {
            ignore_type = 0;
            return;
        }
        if(string.IsNullOrEmpty(ignore_value))
        {
            Debug.Log("新手引导配置中，配置了ignore_type，但未配置ignore_value！");
            return;
        }

        IJSonObject jsonTable = new JSonReader().ReadAsJSonObject(ignore_value);
        string tagID = string.Empty;
        switch(ignore_type)
        {
            case 1:
            case 4:
                tagID = "role_id";
                break;
            case 2:
            case 5:
                tagID = "base_id";
                break;
            case 3:
                tagID = "level_id";
                break;
        }
        // Type 6 sets no key name, which leaves tagID empty for the id lookup below.
        if(jsonTable.Contains("num"))
        {
            ignore_count = jsonTable["num"].Int32Value;
        }
        else
        {
            Logger.Debug("新手引导配置中，未能找到跳过条件的num!");
        }
        if(jsonTable.Contains(tagID))
        {
            ignore_id = jsonTable[tagID].Int32Value;
        }
        else
        {
            Logger.Debug("新手引导配置中，未能找到跳过条件的id: " + ignore_id);
        }
    }
}

public static class ConfigGuideDataMgr
{
    private static Dictionary<int, ConfigGuideData> _guideDataDict = null;
    /// <summary>
    /// Largest next_id over all added rows. It is read through NewbieGuideCeilId, which loads the
    /// table first.
    /// </summary>
    private static int _newbieGuideCeilId = 0;

    public static int NewbieGuideCeilId
    {
        get
        {
            if (_guideDataDict == null)
            {
                Load();
            }
            return _newbieGuideCeilId;
        }
    }

    public static void Add(ConfigGuideData data)
    {
        if(_guideDataDict == null)
        {
            _guideDataDict = new Dictionary<int, ConfigGuideData>();
        }

        if(_guideDataDict.ContainsKey(data.id))
        {
            _guideDataDict[data.id] = data;
        }
        else
        {
            _guideDataDict.Add(data.id, data);
        }

        // A repeated id still raises the ceiling with its next_id, even after the row is
        // overwritten.
        if(_newbieGuideCeilId < data.next_id)
        {
            _newbieGuideCeilId = data.next_id;
        }
    }

    public static ConfigGuideData Get(int id)
    {
        if (_guideDataDict == null)
        {
            Load();
        }

        if (_guideDataDict.ContainsKey(id))
        {
            return _guideDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the row for the first key in the dictionary's enumeration order, which is not
    /// necessarily the smallest id; at least one row must be loaded.
    /// </summary>
    public static ConfigGuideData GetFirstGuide()
    {
        if (_guideDataDict == null)
        {
            Load();
        }

        List<int> guideList = new List<int>(_guideDataDict.Keys);
        return Get(guideList[0]);
    }

    /// <summary>
    /// Returns the row for the last key in enumeration order, which is not necessarily the largest
    /// id; at least one row must be loaded.
    /// </summary>
    public static ConfigGuideData GetLastGuide()
    {
        if (_guideDataDict == null)
        {
            Load();
        }

        List<int> guideList = new List<int>(_guideDataDict.Keys);
        return Get(guideList[guideList.Count-1]);
    }

	/// <summary>
	/// Loads once. Init runs before Add, so every stored row has its skip fields parsed.
	/// </summary>
	public static void Load()
	{
		if (_guideDataDict == null)
		{
            ConfigGuideData[] configGuides = ConfigManager.Instance.GetAllConfig<ConfigGuideData>();
			if (configGuides != null && configGuides.Length > 0)
			{
                foreach (ConfigGuideData data in configGuides)
                {
                    data.Init();
                    Add(data);
                }
			}
			else
			{
				Logger.Debug("新手引导数据为null。");
			}
		}
	}
}
