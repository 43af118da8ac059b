/*
 * Holds rows that describe where gift bags pop up, and builds per-window lists of
 * GiftBagWindow.GiftDefaultData from them. ClassifySystemConfig reads the sdk_debug and sdk_config
 * constants into static flag arrays and a global probability. IsVaild and the Get...ByPurchaseId
 * lookups read those values, and so do the ButtonStyle, PriceStyle and Valid of every built entry,
 * so it should run before entries are built. ClassifyDefaultGiftBagData lazily loads the rows,
 * expands each row into one entry per location, and sorts the entries into the static lists.
 * GetDefaultData searches those lists by the local id assigned there, and GetData picks the
 * highest-priority entry that the window's CheckOpen accepts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GiftContent.csv
/// </summary>
public class ConfigGiftDefaultData : ConfigBase
{
    public int id;
    public int bundle_id;
    public int valid;
    public int priority;
    /// <summary>
    /// location_id drives the loop in ClassifyDefaultGiftBagData. popup_freq, open_lv and times are
    /// read at the same index, so each must be at least as long as location_id.
    /// </summary>
    public int[] location_id;
    /// <summary>
    /// location_args is shared whole by every entry built from the row, not indexed per location.
    /// </summary>
    public int[] location_args;
    public int[] popup_freq;
    public int[] open_lv;
    public int[] times;
}

public class ConfigGiftDefaultDataMgr
{
    /// <summary>
    /// sdk_logic values.
    /// </summary>
    public enum SdkChannel
    {
        Normal = 0,
        AiBei = 1,
        HuaWei = 2,
    }

    /// <summary>
    /// Row cache keyed by id. It stays null until Add or Load runs, which the lazy-load checks rely
    /// on.
    /// </summary>
    private static Dictionary<int, ConfigGiftDefaultData> _giftDefaultData = null;
    
    /// <summary>
    /// Per-window entry lists, rebuilt by ClassifyDefaultGiftBagData and searched by
    /// GetDefaultData. A rebuild clears and refills the same list objects, so references that
    /// callers hold see the new contents.
    /// </summary>
    public static List<GiftBagWindow.GiftDefaultData> CityWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> CharacterDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> PetsWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> ResultWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> LevelWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> MapWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> PKMatchWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> DiamondSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> GoldSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> TiliSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> LevelResultDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> FlyAwayDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> LevelPassDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> PurchaseDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>(); //商城/计费点礼包

    public static List<GiftBagWindow.GiftDefaultData> giftDatas = new List<GiftBagWindow.GiftDefaultData>();
    /// <summary>
    /// Next local id handed out by ClassifyDefaultGiftBagData; it is reset to 1 on each rebuild.
    /// </summary>
    public static int giftDefaultLocalId = 1;
    public static bool ClasssifyForServer = false;
    /// <summary>
    /// Percent threshold compared in IsVaild, filled from the A entry of sdk_config.
    /// </summary>
    public static int all_probability = 0;
    public static int all_pay_max_flag = 0;
    public static int all_item_default_flag = 0;
    /// <summary>
    /// Indexed by id - 1 for ids 1 to 20 taken from B entries of sdk_config, and read by the
    /// ...ByPurchaseId lookups with app_product_id as the id.
    /// </summary>
    public static int[] gift_fuzzy_flags = new int[20];
    public static int[] gift_btn_flags = new int[20];
    public static int[] gift_sdk_logics = new int[20];

    /// <summary>
    /// Set from sdk_debug; while it is false, ClassifySystemConfig leaves all flags as they were.
    /// </summary>
    public static bool NewClasssifyForServer = false;
    public static int sdk_logic = 0;

    /// <summary>
    /// Zeroes the three flag arrays and the global values; NewClasssifyForServer is left unchanged.
    /// </summary>
    public static void InitConfig()
    {
        for (int i = 0; i < gift_fuzzy_flags.Length; i++)
        {
            gift_fuzzy_flags[i] = 0;
            gift_btn_flags[i] = 0;
            gift_sdk_logics[i] = 0;
        }
        all_probability = 0;
        all_pay_max_flag = 0;
        all_item_default_flag = 0;
        sdk_logic = 0;
    }

    /// <summary>
    /// Parses the sdk_config constant only when sdk_debug is 1. Entries are separated by '#'; the
    /// first character of each entry picks the setting and the rest is its number.
    /// </summary>
    public static void ClassifySystemConfig()
    {
        //check whether server mode.
        ConfigConstantData configConstantData = ConfigConstantDataMgr.Get("sdk_debug");
        if(configConstantData != null)
        {
            NewClasssifyForServer = int.Parse(configConstantData.value) == 1 ? true : false;
        }
        if (NewClasssifyForServer == false) return;

        configConstantData = ConfigConstantDataMgr.Get("sdk_config");
        string tempString = configConstantData.value;
        string[] tempStrings = tempString.Split('#');
        for (int i = 0; i < tempStrings.Length; i++)
        {
            // Each entry needs at least one character, because Substring(0,1) throws on an empty
            // entry.
            string firstChar = tempStrings[i].Substring(0,1);
            string secondChar = tempStrings[i].Substring(1,tempStrings[i].Length-1);

            Logger.Debug("firstChar " + firstChar);

            switch (firstChar)
            {
                case "A":
                    //获取全局概率
                    all_probability = int.Parse(secondChar);
                    Logger.Debug("all_probability = " + all_probability);
                    break;
                case "B":
                    //具体哪个关卡是否支持模糊定价 和按钮按纹理还是按颜色
                    Logger.Debug("secondChar.Length  = " + secondChar.Length);
                    // Five digits hold a two-digit id followed by the fuzzy, button and sdk flags;
                    // for example, B03101 sets index 2 to fuzzy 1, button 0 and sdk 1. Four digits
                    // use a one-digit id, so B3101 does the same. Other lengths are ignored, and
                    // ids must be 1 to 20 to fit the arrays.
                    if (secondChar.Length == 5)
                    {
                        int id = int.Parse(secondChar.Substring(0, 2));
                        gift_fuzzy_flags[id - 1] = int.Parse(secondChar.Substring(2, 1));
                        gift_btn_flags[id - 1] = int.Parse(secondChar.Substring(3, 1));
                        gift_sdk_logics[id - 1] = int.Parse(secondChar.Substring(4, 1));
                    }
                    else if (secondChar.Length == 4)
                    {
                        int id = int.Parse(secondChar.Substring(0, 1));
                        gift_fuzzy_flags[id - 1] = int.Parse(secondChar.Substring(1, 1));
                        gift_btn_flags[id - 1] = int.Parse(secondChar.Substring(2, 1));
                        gift_sdk_logics[id - 1] = int.Parse(secondChar.Substring(3, 1));
                    }
                    break;
                case "C":
                    ////计费点支付金额配置	A:表示禁止 B:表示允许
                    all_pay_max_flag = int.Parse(secondChar);
                    break;
                case "D":
                // 道具计费点默认计费点推送	A:禁止推送该道具计费点(没有默认计费点) B:推送
                    all_item_default_flag = int.Parse(secondChar);
                    break;
                // Unknown letters are logged as errors and skipped, so later entries still apply.
                default:
                    {
                        Logger.Error("类型" + firstChar + "解析异常");
                    }
                    break;
            }
        }

        for (int i = 0; i < gift_fuzzy_flags.Length; i++)
        {
            Logger.Debug("gift_fuzzy_flags_" + (i + 1) + " : " + gift_fuzzy_flags[i] + ",  " + gift_btn_flags[i] + ",  " + gift_sdk_logics[i]);
        }
    }

    /// <summary>
    /// Rolls 0 to 99 and passes when the roll is at most all_probability. A threshold of 30 passes
    /// on 31 of 100 rolls, 0 still passes on 1 roll, and 99 or more always passes.
    /// </summary>
    public static bool IsVaild()
    {
        System.Random randomNumber = new System.Random();
        int probabilityNum = randomNumber.Next(0,100);        
        Logger.Debug("probabilityNum == " + probabilityNum);
        return probabilityNum <= all_probability ? true : false;
    }

    /// <summary>
    /// Returns the fuzzy-price flag for the purchase's app_product_id, read as a 1-based index, so
    /// app_product_id "3" reads gift_fuzzy_flags[2]. A missing purchase row or an empty id gives 0;
    /// otherwise the id must parse as an integer from 1 to 20.
    /// </summary>
    public static int GetFuzzyFlagByPurchaseId(int purchaseId)
    {
        int result = 0;
        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id.ToString() == string.Empty) return result;

        result = gift_fuzzy_flags[int.Parse(purchaseData.app_product_id) - 1];
        return result;
    }

    /// <summary>
    /// Same lookup against gift_btn_flags. Callers turn a nonzero flag into ButtonStyle 2 and zero
    /// into ButtonStyle 1.
    /// </summary>
    public static int GetBtnFlagByPurchaseId(int purchaseId)
    {
        int result = 0;
        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id == string.Empty) return result;

        result = gift_btn_flags[int.Parse(purchaseData.app_product_id) - 1];
        return result;
    }

    /// <summary>
    /// Same lookup against gift_sdk_logics.
    /// </summary>
    public static int GetSdkLogicByPurchaseId(int purchaseId)
    {
        int result = 0;
        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseId);
        if (purchaseData == null || purchaseData.app_product_id.ToString() == string.Empty) return result;

        result = gift_sdk_logics[int.Parse(purchaseData.app_product_id) - 1];
        return result;
    }
    /// <summary>
    /// A repeated id overwrites the earlier row, so the last one added wins.
    /// </summary>
    public static void Add(ConfigGiftDefaultData data)
    {
        if (_giftDefaultData == null)
        {
            _giftDefaultData = new Dictionary<int, ConfigGiftDefaultData>();
        }

        if (_giftDefaultData.ContainsKey(data.id))
        {
            _giftDefaultData[data.id] = data;
        }
        else
        {
            _giftDefaultData.Add(data.id, data);
        }
    }

    /// <summary>
    /// Loads on first use and returns null for an unknown id.
    /// </summary>
    public static ConfigGiftDefaultData Get(int id)
    {
        if (_giftDefaultData == null)
        {
            Load();
        }

        if (_giftDefaultData.ContainsKey(id))
        {
            return _giftDefaultData[id];
        }
        return null;
    }

    /// <summary>
    /// Builds one entry for the row whose id equals the given GiftBagType value. The entry is
    /// always placed on CommonPanel with PassLevel frequency and Valid 1, unlike
    /// ClassifyDefaultGiftBagData, which keeps the row's own location, frequency and random
    /// validity. Id is the bundle id rather than a local id, only open_lv[0] is used, and null
    /// comes back when no row matches.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetGiftDefaultData(GiftBagWindow.GiftBagType giftDefaultId)
    {
        if (_giftDefaultData == null)
        {
            Load();
        }

        foreach (var item in _giftDefaultData)
        {
            if (item.Value.id == (int)giftDefaultId)
            {
                var giftData = new GiftBagWindow.GiftDefaultData();

                giftData.Id = item.Value.bundle_id;
                giftData.LocationId = (int)GiftBagWindow.GiftWindowId.CommonPanel;
                giftData.PopupFreq = (int)GiftBagWindow.PopupFreqType.PassLevel;
                giftData.LocationArgs = item.Value.location_args;
                giftData.BundleId = item.Value.bundle_id;
                giftData.Valid = 1;
                // The bag's display row supplies the purchase id that picks the button and price
                // style.
                ConfigGiftBagUIData uiConfig = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                giftData.ButtonStyle = GetBtnFlagByPurchaseId(uiConfig.purchase_id) != 0 ? 2 : 1;
                giftData.PriceStyle = GetFuzzyFlagByPurchaseId(uiConfig.purchase_id);
                giftData.Priority = item.Value.priority;
                giftData.Open_lv = item.Value.open_lv[0];
                return giftData;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns an entry for the first row, in dictionary enumeration order, whose bundle_id matches
    /// and whose first location is CommonPanel or PassLevelPanel. Rows at other locations are
    /// skipped, and null comes back when none qualifies. The entry is built the same way as in
    /// GetGiftDefaultData.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetGiftDefaultDataById(int bundle_id)
    {
        if (_giftDefaultData == null)
        {
            Load();
        }
        
        foreach (var item in _giftDefaultData)
        {
            if (item.Value.bundle_id == bundle_id)
            {
                if (item.Value.location_id[0] == (int)GiftBagWindow.GiftWindowId.CommonPanel || item.Value.location_id[0] == (int)GiftBagWindow.GiftWindowId.PassLevelPanel)
                {
                    var giftData = new GiftBagWindow.GiftDefaultData();

                    giftData.Id = item.Value.bundle_id;
                    giftData.LocationId = (int)GiftBagWindow.GiftWindowId.CommonPanel;
                    giftData.PopupFreq = (int)GiftBagWindow.PopupFreqType.PassLevel;
                    giftData.LocationArgs = item.Value.location_args;
                    giftData.BundleId = item.Value.bundle_id;
                    giftData.Valid = 1;
                    ConfigGiftBagUIData uiConfig = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                    giftData.ButtonStyle = GetBtnFlagByPurchaseId(uiConfig.purchase_id) != 0 ? 2 : 1;
                    giftData.PriceStyle = GetFuzzyFlagByPurchaseId(uiConfig.purchase_id);
                    giftData.Priority = item.Value.priority;
                    giftData.Open_lv = item.Value.open_lv[0];
                    return giftData;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds every per-window list from the loaded rows. Each location in a row becomes its own
    /// entry, numbered by giftDefaultLocalId from 1 across all rows; for example, a first row with
    /// two locations yields ids 1 and 2, and the next row starts at 3.
    /// </summary>
    public static void ClassifyDefaultGiftBagData()
    {
        if (_giftDefaultData == null)
        {
            Load();
        }

        CityWindowDefaultGiftDatas.Clear();
        CharacterDefaultGiftDatas.Clear();
        PetsWindowDefaultGiftDatas.Clear();
        ResultWindowDefaultGiftDatas.Clear();
        LevelWindowDefaultGiftDatas.Clear();
        MapWindowDefaultGiftDatas.Clear();
        PKMatchWindowDefaultGiftDatas.Clear();
        DiamondSceneDefaultGiftDatas.Clear();
        GoldSceneDefaultGiftDatas.Clear();
        TiliSceneDefaultGiftDatas.Clear();
        LevelResultDefaultGiftDatas.Clear();
        FlyAwayDefaultGiftDatas.Clear();
        LevelPassDefaultGiftDatas.Clear();
        PurchaseDefaultGiftDatas.Clear();
      
        giftDefaultLocalId = 1;

        foreach (var item in _giftDefaultData)
        {
            // Both counters advance together, so giftDefaultLocalId keeps climbing across rows
            // while i restarts at 0 for each row.
            for (int i = 0; i < item.Value.location_id.Length; giftDefaultLocalId++,i++ )
            {
                var giftData = new GiftBagWindow.GiftDefaultData();

                giftData.Id = giftDefaultLocalId;
                giftData.LocationId = item.Value.location_id[i];
                giftData.PopupFreq = item.Value.popup_freq[i];
                giftData.LocationArgs = item.Value.location_args;
                giftData.BundleId = item.Value.bundle_id;
                giftData.Priority = item.Value.priority;
                giftData.Open_lv = item.Value.open_lv[i];
                // Validity is rolled separately for each entry with IsVaild, so it depends on the
                // all_probability set by ClassifySystemConfig.
                giftData.Valid = IsVaild() ? 1 : 0;
                Logger.Debug("ClassifyDefaultGiftBagData == " + all_probability);
                ConfigGiftBagUIData uiConfig = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                giftData.ButtonStyle = GetBtnFlagByPurchaseId(uiConfig.purchase_id) != 0 ? 2 : 1;
                giftData.PriceStyle = GetFuzzyFlagByPurchaseId(uiConfig.purchase_id);
                giftData.Times = item.Value.times[i];
                switch (item.Value.location_id[i])
                {
                    case (int)GiftBagWindow.GiftWindowId.CityPanel:
                        CityWindowDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.RolePanel:
                        CharacterDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.PetPanel:
                        PetsWindowDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.LevelResult:
                        ResultWindowDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.LevelBegin:
                        LevelWindowDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.MapPanel:
                        MapWindowDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.PkMatch:
                        PKMatchWindowDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.ExchangeDiamond:
                        DiamondSceneDefaultGiftDatas.Add(giftData);
                        break;
                    case (int) GiftBagWindow.GiftWindowId.ExchangeGold:
                        GoldSceneDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.ExchangeTili:
                        TiliSceneDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.LevelResultPanel:
                        LevelResultDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.FlyAwayPanel:
                        FlyAwayDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.LevelPassPanel:
                        LevelPassDefaultGiftDatas.Add(giftData);
                        break;
                    case (int)GiftBagWindow.GiftWindowId.PurchasePanel:
                        PurchaseDefaultGiftDatas.Add(giftData);
                        break;
                    // These locations still use up a local id but go into no list, so
                    // GetDefaultData cannot find them.
                    case (int)GiftBagWindow.GiftWindowId.ExchangeMaYaShi:            
                    case (int)GiftBagWindow.GiftWindowId.CommonPanel:
                    case (int)GiftBagWindow.GiftWindowId.PassLevelPanel:
                    case (int)GiftBagWindow.GiftWindowId.GuideLevel:
                        break;
                    // Unknown locations are logged with the row id and likewise dropped.
                    default:
                        Logger.Error("{0}位置配置不正确，请重新配置",item.Value.id);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sorts the given list by descending Priority in place and returns the first entry that
    /// GiftBagWindow's CheckOpen accepts. Each rejected head is removed from the caller's list
    /// before the recursive call, so the list shrinks. An empty list, or one whose entries are all
    /// rejected, gives null.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetData(List<GiftBagWindow.GiftDefaultData> giftDefaultData)
    {
        GiftBagWindow.GiftDefaultData defaultData = null;
        if (giftDefaultData.Count > 0)
        {
            giftDefaultData.Sort((a, b) => { return b.Priority - a.Priority; });
            Logger.Debug("giftDefaultData[0].id = " + giftDefaultData[0].BundleId +
                         " giftDefaultData[0].value = " + giftDefaultData[0].Valid);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftDefaultData[0]))
            {
                defaultData = giftDefaultData[0];
                return defaultData;
            }
            else
            {
                giftDefaultData.Remove(giftDefaultData[0]);
                defaultData = GetData(giftDefaultData);
            }
        }
        return defaultData;
    }

    /// <summary>
    /// Looks the local id up in each per-window list in a fixed order and returns the first match,
    /// or null. The ids come from ClassifyDefaultGiftBagData, so nothing is found until it has run.
    /// </summary>
    public static GiftBagWindow.GiftDefaultData GetDefaultData(int id)
    {
        GiftBagWindow.GiftDefaultData result = null;
        for (int i = 0; i < CityWindowDefaultGiftDatas.Count; i++)
        {
            if (CityWindowDefaultGiftDatas[i].Id == id)
            {
                return CityWindowDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < CharacterDefaultGiftDatas.Count; i++)
        {
            if (CharacterDefaultGiftDatas[i].Id == id)
            {
                return CharacterDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < PetsWindowDefaultGiftDatas.Count; i++)
        {
            if (PetsWindowDefaultGiftDatas[i].Id == id)
            {
                return PetsWindowDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < ResultWindowDefaultGiftDatas.Count; i++)
        {
            if (ResultWindowDefaultGiftDatas[i].Id == id)
            {
                return ResultWindowDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < LevelWindowDefaultGiftDatas.Count; i++)
        {
            if (LevelWindowDefaultGiftDatas[i].Id == id)
            {
                return LevelWindowDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < MapWindowDefaultGiftDatas.Count; i++)
        {
            if (MapWindowDefaultGiftDatas[i].Id == id)
            {
                return MapWindowDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < PKMatchWindowDefaultGiftDatas.Count; i++)
        {
            if (PKMatchWindowDefaultGiftDatas[i].Id == id)
            {
                return PKMatchWindowDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < DiamondSceneDefaultGiftDatas.Count; i++)
        {
            if (DiamondSceneDefaultGiftDatas[i].Id == id)
            {
                return DiamondSceneDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < GoldSceneDefaultGiftDatas.Count; i++)
        {
            if (GoldSceneDefaultGiftDatas[i].Id == id)
            {
                return GoldSceneDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < TiliSceneDefaultGiftDatas.Count; i++)
        {
            if (TiliSceneDefaultGiftDatas[i].Id == id)
            {
                return TiliSceneDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < LevelResultDefaultGiftDatas.Count; i++)
        {
            if (LevelResultDefaultGiftDatas[i].Id == id)
            {
                return LevelResultDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < FlyAwayDefaultGiftDatas.Count; i++)
        {
            if (FlyAwayDefaultGiftDatas[i].Id == id)
            {
                return FlyAwayDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < LevelPassDefaultGiftDatas.Count; i++)
        {
            if (LevelPassDefaultGiftDatas[i].Id == id)
            {
                return LevelPassDefaultGiftDatas[i];
            }
        }

        for (int i = 0; i < PurchaseDefaultGiftDatas.Count; i++)
        {
            if (PurchaseDefaultGiftDatas[i].Id == id)
            {
                return PurchaseDefaultGiftDatas[i];
            }
        }

        return result;
       
    }

    /// <summary>
    /// Finds an entry with the same LocationId and BundleId. When one is found, it is removed, data
    /// is appended to the end in its place, and true is returned; otherwise the list is left
    /// untouched and false is returned.
    /// </summary>
    public static bool HasGiftData(List<GiftBagWindow.GiftDefaultData> giftDataList,
        GiftBagWindow.GiftDefaultData data)
    {
        bool result = false;
        for (int i = 0; i < giftDataList.Count; i++)
        {
            if (data.LocationId == giftDataList[i].LocationId && data.BundleId == giftDataList[i].BundleId)
            {
                result = true;
                giftDataList.Remove(giftDataList[i]);
                giftDataList.Add(data);
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// List容器的乱序功能
    /// </summary>
    public static List<T> RandomSortList<T>(List<T> ListT)
    {
        // Builds a new shuffled list by inserting each item at a random index from 0 to the
        // current count, so the input list keeps its order.
        System.Random random = new System.Random();
        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            newList.Insert(random.Next(newList.Count + 1), item);
        }
        return newList;
    }

	/// <summary>
	/// Fills the row cache once from ConfigManager; later calls do nothing while the dictionary
	/// exists.
	/// </summary>
	public static void Load()
	{
		if (_giftDefaultData == null)
		{
			ConfigGiftDefaultData[] configs = ConfigManager.Instance.GetAllConfig<ConfigGiftDefaultData>();
			if (configs != null && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; i++)
				{				
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("ConfigGiftDefaultData为null。");
			}
		}
	}	
}
