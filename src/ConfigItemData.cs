/*
 * Holds item rows and lookups over them. ConfigItemDataMgr builds an id dictionary from
 * ConfigManager's rows the first time Get or Loop finds it unset. Get by id reads that dictionary
 * directly. Get by type and sub type scans it through Loop, which stops early once its predicate
 * returns true.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 物品表: currencies, start props, track pickups, obstacles and triggers.
/// </summary>
public class ConfigItemData : ConfigBase
{
    public int id;
    public string name;
    public string icon;
    public string model;
    /// <summary>ItemDef.Types</summary>
    public int type;
    /// <summary>ItemDef.SubTypes</summary>
    public int sub_type;
    public int[] buffs;
    public int hit_flags;
    public string hit_effect;
    public string hit_ui_effect;
    public string hit_soundfx;
    public float snd_trigger_dist;
    public int detailtype;
    /// <summary>Bits matched against a magnet buff's flags.</summary>
    public int attract;
    public int score_add;
    public int over_score_add;
    public int score_hud;
    public float gold_add;
    public int energy_add;
    public int hp_add;
    /// <summary>Row of ConfigItemConvData, 0 for none.</summary>
    public int conv_id;
}

public static class ConfigItemDataMgr
{
    private static Dictionary<int, ConfigItemData> _itemDataDict;

    public static void Add(ConfigItemData data)
    {
        if (_itemDataDict == null)
        {
            _itemDataDict = new Dictionary<int, ConfigItemData>();
        }

        // Duplicate ids keep the last row read.
        if (_itemDataDict.ContainsKey(data.id))
        {
            _itemDataDict[data.id] = data;
        }
        else
        {
            _itemDataDict.Add(data.id, data);
        }
    }

    public static ConfigItemData Get(int id)
    {
        if (_itemDataDict == null)
        {
            // The lazy fill means callers need no separate Load call, as long as ConfigManager
            // already holds the table.
            Load();
        }

        if (_itemDataDict.ContainsKey(id))
        {
            return _itemDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// The first row in table order with this type and sub type, or null.
    /// </summary>
    public static ConfigItemData Get(ItemDef.Types type, ItemDef.SubTypes subType)
    {
        ConfigItemData itemData = null;
        // Returning true on the first match makes Loop stop, so later rows with the same pair are
        // never seen.
        Loop(delegate(ConfigItemData cid)
        {
            // The row stores type and sub type as plain ints, so the enum values are cast before
            // comparing.
            if (cid.type == (int)type && cid.sub_type == (int)subType)
            {
                itemData = cid;
                return true;
            }
            return false;
        });
        return itemData;
    }

    /// <summary>
    /// The predicate acts as both visitor and stop signal: true ends the walk, while false visits
    /// every row.
    /// </summary>
    public static void Loop(Predicate<ConfigItemData> func)
    {
        if (_itemDataDict == null)
        {
            Load();
        }

        // The walk follows the dictionary's enumeration order.
        foreach (KeyValuePair<int, ConfigItemData> kvp in _itemDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    public static void Load()
    {
        // Once the dictionary exists, Load does nothing, so rows added later in the table are not
        // picked up.
        if (_itemDataDict == null)
        {
            ConfigItemData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemData>();
            // An empty or unloaded table only logs here.
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("物品表为null。");
            }
        }
    }
}
