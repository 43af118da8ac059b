/*
 * Holds rows of the about table and a static index of them keyed by row id. The index is filled
 * lazily: the first Get or GetAboutData call runs Load, which pulls every row from the config
 * manager and passes each one through Add. GetAboutData does not look up an id; it scans the rows
 * for one whose platform matches a channel.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 关于表
/// </summary>
public class ConfigAboutData:ConfigBase
{
    //字段定义
    public int id;
    public int platform;
    public int Xspacing;
    public int Yspacing;
    public string content;
    public int initY;
    public int initX;
}

/// <summary>
/// 关于管理
/// </summary>
public class ConfigAboutDataMgr
{
    /// <summary>
    /// Stays null until Add or Load first creates it, and Get, GetAboutData and Load all use that
    /// null to mean nothing has been loaded yet.
    /// </summary>
    private static Dictionary<int, ConfigAboutData> _aboutDataDict;

    public static void Add(ConfigAboutData data)
    {
        if (_aboutDataDict == null)
        {
            _aboutDataDict = new Dictionary<int, ConfigAboutData>();
        }
        // A repeated id overwrites the earlier row, so the last row loaded with that id wins.
        if (_aboutDataDict.ContainsKey(data.id))
        {
            _aboutDataDict[data.id] = data;
        }
        else
        {
            _aboutDataDict.Add(data.id, data);
        }
    }
    /// <summary>
    /// 通过ID获取该数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static ConfigAboutData Get(int id)
    {
        if (_aboutDataDict == null)
        {
            Load();
        }
        if (_aboutDataDict.ContainsKey(id))
        {
            return _aboutDataDict[id];
        }
        else
        {
            return null;
        }
    }

    public static ConfigAboutData GetAboutData(long ChannelId)
    {
        if (_aboutDataDict == null)
        {
            Load();
        }

        // Returns the first row the enumeration reaches whose int platform, widened to long,
        // equals the channel, so channel 3 matches platform 3; returns null when no row matches.
        foreach (KeyValuePair<int, ConfigAboutData> kvp in _aboutDataDict)
        {
            if (kvp.Value.platform == ChannelId)
            {
                return kvp.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// 加载关于表格
    /// </summary>
    public static void Load()
    {
        // Loads only while the index is null, so repeated calls never reload; an empty or null
        // table is only logged.
        if (_aboutDataDict == null)
        {
            ConfigAboutData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigAboutData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("关于表为null。");
            }
        }
    }
}
