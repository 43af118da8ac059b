/*
 * Keeps gift-bag display rows in a static dictionary keyed by id and filled lazily, and decides
 * which bags may still be offered. Get, GetGiftsByMainWindowGifts and CanGetGift call Load on
 * first use, and Load pulls every ConfigGiftBagUIData row from ConfigManager through Add.
 * CheckOpenContent joins a display row with its purchase row from ConfigPurchaseDataMgr and with
 * the player's purchase and ownership records in GameData. GetGiftsByMainWindowGifts uses it to
 * filter and order the bags shown on the main window.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// GiftBagInfo.csv
/// </summary>
public class ConfigGiftBagUIDataMgr
{		
	/// <summary>
	/// Id-to-row cache shared by every method here. It stays null until Add or Load first runs, and
	/// the null checks test this to trigger loading.
	/// </summary>
	private static Dictionary<int, ConfigGiftBagUIData> _giftBagUIData = null;

	public static void Add(ConfigGiftBagUIData data)
	{
		if (_giftBagUIData == null)
		{
			_giftBagUIData = new Dictionary<int, ConfigGiftBagUIData>();
		}
		
		// A repeated id overwrites the earlier row, so the last row added for an id wins.
		if (_giftBagUIData.ContainsKey(data.id))
		{
			_giftBagUIData[data.id] = data;
		}
		else
		{
			_giftBagUIData.Add(data.id, data);
		}
	}

	/// <summary>
	/// Loads the table on first use, then returns the row for id, or null when no row has that id.
	/// </summary>
	public static ConfigGiftBagUIData Get(int id)
	{
		if (_giftBagUIData == null)
		{
			Load();
		}
		
		if (_giftBagUIData.ContainsKey(id))
		{
			return _giftBagUIData[id];
		}
		return null;
	}

    /// <summary>
    /// Returns ids of bags flagged mainwindow_show == 1 that CheckOpenContent still allows, in
    /// ascending mainwindow_show_order. For example, orders 3 and 1 come back as the order-1 id,
    /// then the order-3 id.
    /// </summary>
    public static List<int> GetGiftsByMainWindowGifts()
    {
        if (_giftBagUIData == null)
        {
            Load();
        }
        List<int> gifts = new List<int>();

        List<ConfigGiftBagUIData> list = new List<ConfigGiftBagUIData>(_giftBagUIData.Values);
        List<ConfigGiftBagUIData> list2 = new List<ConfigGiftBagUIData>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].mainwindow_show == 1 && CheckOpenContent(list[i].id))
            {
                list2.Add(list[i]);
            }
        }
        // Subtraction comparer: a smaller order sorts first. List.Sort is not stable, so bags with
        // equal orders may come out in either order.
        list2.Sort((left, right) => 
        { 
            return left.mainwindow_show_order - right.mainwindow_show_order;
        });
        for (int i = 0; i < list2.Count; i++)
        {
            gifts.Add(list2[i].id);
        }

        return gifts;
    }

    /// <summary>
    /// Reports whether the bag still holds something the player lacks. It is true if any item in
    /// the row has a GameData.GetPlayerLevel of zero or below, and true for a row with no items.
    /// For bag 10004 it is true only while tili_infinite is 0.
    /// </summary>
    public static bool CanGetGift(int giftBagId)
    {
        if (_giftBagUIData == null)
        {
            Load();
        }
        ConfigGiftBagUIData data = Get(giftBagId);
        bool result = false;
        if (giftBagId == 10004)//1 表示你获得了，0 表示没有
        {
            result = GameData.globalData.tili_infinite == 0 ? true : false;
        }
        else if (data.item.Length > 0)
        {
            for (int i = 0; i < data.item.Length; i++ )
            {
                int currReward = data.item[i];
                // A level of zero or below counts as not yet owned, and one such item is enough to
                // stop the loop with true.
                int currLevel = GameData.GetPlayerLevel(currReward);
                if (currLevel <= 0)
                {
                    result = true;
                    break;
                }
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    #region 即将购买的商品是否曾经已经拥有
    
    /// <summary>
    /// 通过bundleId检测当前内容是否每购买过。
    /// </summary>
    public static bool CheckOpenContent(int bundleId)
    {
        // Returns false as soon as a purchase limit, an owned unlimited perk, full ownership of
        // the contents or a maxed player level rules the bag out, and true otherwise.
        bool result = true;
        ConfigGiftBagUIData uiData = Get(bundleId);
        ConfigPurchaseData purchase = ConfigPurchaseDataMgr.Get(uiData.purchase_id);
        List<ConfigPurchaseData> purchases = new List<ConfigPurchaseData>();
        Logger.Debug("uiData.cost_type == " + uiData.cost_type);
        // A bag with no purchase row is allowed only when cost_type is nonzero; cost_type 0 needs
        // a purchase row.
        if (purchase == null && uiData.cost_type == 0)
        {
            Logger.Debug("没有该计费点!");
            return false;
        }
        string giftBagId = string.Format("{0}", bundleId);
        GiftBagData giftBag = GameData.GetGiftBagDataById(giftBagId);
        // Quota 1 means a single purchase, so a bag record with buy_num of 1 or more blocks it.
        if (giftBag != null && giftBag.buy_num >= 1 && purchase != null && purchase.quota == 1)
        {
            Logger.Debug("已购买过限购类型为1的该礼包! " + giftBagId);
            return false;
        }
        // 已拥有内容
        int id = 0;
        if (purchase != null)
        {
            PurchaseData purchaseData = GameData.GetPurchaseDataById(purchase.id);
            // Quota 2 caps purchases at quota_num; for example, quota_num 3 blocks the bag once
            // buy_num reaches 3.
            if (purchaseData != null && purchase.quota == 2 && purchaseData.buy_num >= purchase.quota_num)
            {
                Logger.Debug("已购买过限购类型为2的该礼包! " + giftBagId);
                return false;
            }
            if (purchaseData != null && purchase.quota == 1 && purchaseData.buy_num >= 1)
            {
                Logger.Debug("已购买过限购类型为1的该礼包! " + giftBagId);
                return false;
            }
            // Only normal_gift purchases are checked against the two permanent perks below; other
            // item types are just logged.
            string itemType = purchase.GetItemIdToString();
            if (itemType == "normal_gift")
            {
                id = purchase.GetFirstItemId();
                if (id == (int) ShopWindow.TheGiftList.GiftItem.UnlimitPower)
                {
                    if (GameData.globalData.tili_infinite > 0)
                    {
                        Logger.Debug("已购买过无限体力!");
                        return false;
                    }
                }
                else if (id == (int) ShopWindow.TheGiftList.GiftItem.DoubleGold)
                {
                    // Double gold is blocked only when doublegold_infinite is exactly 2; other
                    // nonzero values still allow the bag.
                    if (GameData.globalData.doublegold_infinite == 2)
                    {
                        Logger.Debug("已购买过双倍金币!");
                        return false;
                    }
                }
            }
            else
            {
                Logger.Debug("{0} 不是normal_gift", bundleId);
            }

            bool isOwn = true;
            // content_type 1 counts as owned only when every listed item has a level above zero.
            // Any other content type is treated as not owned.
            if (uiData.content_type == 1)
            {
                for (int i = 0; i < uiData.item.Length; i++)
                {
                    id = uiData.item[i];
                    int level = GameData.GetPlayerLevel(id);
                    if (level <= 0)
                    {
                        isOwn = false;
                        purchases.Add(purchase);
                    }
                }
            }
            else
            {
                isOwn = false;
                purchases.Add(purchase);
            }
            if (!isOwn)
            {
                if (uiData.content_type == 1 || uiData.content_type == 2)
                {
                    result = true;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                Logger.Debug("isOwn is true!" + uiData.purchase_id);
                return false;
            }
            // This purchase id is also refused once the current player's level reaches
            // ConfigPlayerLvDataMgr's max level for that player.
            if (purchase.id == 40060901)
            {
                if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId))
                {
                    return false;
                }
            }
        }
        else
        {
            // Without a purchase row the same ownership test applies, but no quota or perk checks
            // run.
            bool isOwn = true;
            if (uiData.content_type == 1)
            {
                for (int i = 0; i < uiData.item.Length; i++)
                {
                    id = uiData.item[i];
                    int level = GameData.GetPlayerLevel(id);
                    if (level <= 0)
                    {
                        isOwn = false;
                    }
                }
            }
            else
            {
                isOwn = false;
            }
            if (!isOwn)
            {
                if (uiData.content_type == 1 || uiData.content_type == 2)
                {
                    result = true;
                }
            }
            else
            {
                Logger.Debug("isOwn is true!");
                return false;
            }
        }
        return result;
    }    
    #endregion    

	/// <summary>
	/// Fills the cache once from ConfigManager; later calls do nothing while the dictionary exists.
	/// </summary>
	public static void Load()
	{
		if (_giftBagUIData == null)
		{
			ConfigGiftBagUIData[] configs = ConfigManager.Instance.GetAllConfig<ConfigGiftBagUIData>();
			if (configs != null && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    Add(configs[i]);
                }
            }
			else
			{
				Logger.Debug("ConfigGiftBagUIData为null。");
			}
        }
    }
}
