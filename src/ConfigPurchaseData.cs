using System.Collections.Generic;

/// <summary>
/// 计费点表: everything sold for money or diamonds. Prices are in hundredths.
/// </summary>
public class ConfigPurchaseData : ConfigBase
{
    public class GiftData
    {
        public int base_id;
        public int num;
    }

    /// <summary>
    /// A price_type value, as in ConfigPurchaseDataMgr.Price_Type.
    /// </summary>
    public enum PriceType
    {
        Diamond = 2,
    }

    public int id;
    public string name;
    public string desc;
    /// <summary>1: the description is shown.</summary>
    public int desc_flag;
    public string icon;
    /// <summary>ConfigPurchaseDataMgr.PurchaseType</summary>
    public int type;
    /// <summary>ConfigPurchaseDataMgr.ShopType of the list that shows the row; 0 for none.</summary>
    public int shop_type;
    public int price;
    public int init_price;
    /// <summary>1: real money; 2: price / 100 diamonds.</summary>
    public int price_type;
    /// <summary>0: no limit; 1: once ever; 2: quota_num times a day.</summary>
    public int quota;
    public int quota_num;
    /// <summary>The store's product slot, "1" to "20".</summary>
    public string app_product_id;
    /// <summary>The contents under their kind, e.g. {"normal_gift": [{"base_id": 2, "num": 1000}]}.</summary>
    public Dictionary<string, List<GiftData>> item_id;

    /// <summary>
    /// The contents, or null when there are none.
    /// </summary>
    public List<GiftData> GetGiftItems()
    {
        if (item_id != null)
        {
            foreach (List<GiftData> gifts in item_id.Values)
            {
                if (gifts != null && gifts.Count > 0)
                {
                    return gifts;
                }
            }
        }
        return null;
    }

    public int GetFirstItemId()
    {
        List<GiftData> gifts = GetGiftItems();
        return gifts == null ? 0 : gifts[0].base_id;
    }

    public int GetFirstItemNum()
    {
        List<GiftData> gifts = GetGiftItems();
        return gifts == null ? 0 : gifts[0].num;
    }

    /// <summary>
    /// The kind of the contents, "normal_gift" for plain items.
    /// </summary>
    public string GetItemIdToString()
    {
        if (item_id != null)
        {
            foreach (string kind in item_id.Keys)
            {
                return kind;
            }
        }
        return string.Empty;
    }
}
