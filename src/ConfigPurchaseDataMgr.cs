using System.Collections.Generic;

public static class ConfigPurchaseDataMgr
{
    /// <summary>
    /// The shop tab of a row. Diamond and Gold are also the item ids of those currencies.
    /// </summary>
    public enum PurchaseType
    {
        Diamond = 1,
        Gold = 2,
        Tili = 3,
        Prop1 = 6,
    }

    public enum ShopType
    {
        Shop = 1,
        Purchase = 2,
    }

    public enum PriceType
    {
        RMB = 1,
        PaPa = 2,
    }

    public enum Price_Type
    {
        Rmb = 1,
        Diamond = 2,
    }

    public enum PurchaseQuota
    {
        Inf = 0,
    }

    private static Dictionary<int, ConfigPurchaseData> _purchaseDataDict;

    /// <summary>
    /// The row being bought, read when the purchase answer arrives.
    /// </summary>
    public static ConfigPurchaseData CurPurchaseData { get; set; }

    public static void Add(ConfigPurchaseData data)
    {
        if (_purchaseDataDict == null)
        {
            _purchaseDataDict = new Dictionary<int, ConfigPurchaseData>();
        }

        if (_purchaseDataDict.ContainsKey(data.id))
        {
            _purchaseDataDict[data.id] = data;
        }
        else
        {
            _purchaseDataDict.Add(data.id, data);
        }
    }

    public static ConfigPurchaseData Get(int id)
    {
        if (_purchaseDataDict == null)
        {
            Load();
        }

        if (_purchaseDataDict.ContainsKey(id))
        {
            return _purchaseDataDict[id];
        }
        return null;
    }

    /// <summary>
    /// The rows of one tab of one shop, in table order.
    /// </summary>
    public static List<ConfigPurchaseData> GetPurchaseDataByType(PurchaseType type, ShopType shop)
    {
        if (_purchaseDataDict == null)
        {
            Load();
        }

        List<ConfigPurchaseData> list = new List<ConfigPurchaseData>();
        foreach (ConfigPurchaseData data in _purchaseDataDict.Values)
        {
            if (data.type == (int)type && data.shop_type == (int)shop)
            {
                list.Add(data);
            }
        }
        return list;
    }

    /// <summary>
    /// The same rows two by two, one pair per list line; the last second is null for an odd count.
    /// </summary>
    public static List<PurchaseAdData> GetPurchaseAdData(PurchaseType type, ShopType shop)
    {
        List<ConfigPurchaseData> list = GetPurchaseDataByType(type, shop);
        List<PurchaseAdData> pairs = new List<PurchaseAdData>();
        for (int i = 0; i < list.Count; i += 2)
        {
            pairs.Add(new PurchaseAdData(list[i], i + 1 < list.Count ? list[i + 1] : null));
        }
        return pairs;
    }

    public static void Load()
    {
        if (_purchaseDataDict == null)
        {
            ConfigPurchaseData[] allData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPurchaseData>();
            if (allData != null && allData.Length > 0)
            {
                for (int i = 0; i < allData.Length; i++)
                {
                    Add(allData[i]);
                }
            }
            else
            {
                Logger.Debug("计费点表为null。");
            }
        }
    }
}
