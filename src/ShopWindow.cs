/*
 * Shows a horizontal list of purchasable items for one purchase type and applies the results of a
 * completed purchase. OpenByType stores the type and an on-close callback, clears old items and
 * opens the window, after which OnActive runs Init to set the title, reset the scroll area and
 * clone one ShopItem per config entry. RemoveAll destroys those items and runs on OpenByType,
 * SwitchToType and Close, so the list is rebuilt from config each time. RewardForPurchase closes
 * the shop, grants gifts, deducts the price when price_type is 2 and records purchase counts for
 * limited items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装备商店
/// </summary>
public class ShopWindow : SingletonWindow<ShopWindow>
{
    // Item ids of the permanent gifts.
    public class TheGiftList
    {
        /// <summary>
        /// Values are item ids; DoubleGold matches the base_id 12 check in RewardForPurchase.
        /// </summary>
        public enum GiftItem
        {
            UnlimitPower = 11,
            DoubleGold = 12,
        }
    }

    /// <summary> 滚动区 </summary>
    private UIScrollView m_scroll_view;
    private UIPanel m_scroll_panel;
    /// <summary> 项预制体 </summary>
    private GameObject m_ItemPrefab;
    /// <summary> 项列表 </summary>
    private GameObject m_ItemList;
    private UILabel lb_gold;
    private UILabel lb_resurrection;
    private UILabel lb_tili;
    private GameObject obj_gold; 
    private GameObject obj_resurrection;
    private GameObject obj_tili;
    private UILabel title;
    /// <summary> 商店类型 </summary>
    private ConfigPurchaseDataMgr.PurchaseType type;
    /// <summary> ShopItem </summary>
    private List<ShopItem> m_shopItemList = new List<ShopItem>();
    /// <summary> 第一个位置 </summary>
    private float startPositionX = -242;
    /// <summary> 间隔 </summary>
    private float interval = 242;
    /// <summary>
    /// Public so callers can set it; PayForPurchase passes it to PluginRequest.Purchase.
    /// </summary>
    public ConfigPurchaseData curPurchase = null;
    /// <summary>
    /// Stays set until the next OpenByType replaces it, so it runs on every Close in between,
    /// including the Close inside RewardForPurchase.
    /// </summary>
    private Action action = null;
    private bool isAuto = false; // 战斗中点击购买体力时自动弹出 

    #region init

    public ShopWindow() : base(WindowDef.LayerType.Panel3) { }

    public override string Bundle { get { return "ShopWindow"; } }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnStart()
    {
        base.OnStart();

        m_scroll_view = Find("AnchorCenter/SCV_Items").GetComponent<UIScrollView>();
        m_scroll_panel = Find("AnchorCenter/SCV_Items").GetComponent<UIPanel>();
        m_ItemPrefab = Find("AnchorCenter/ShopItem");
        m_ItemList = Find("AnchorCenter/SCV_Items/Item");
        lb_tili = Find("AnchorCenter/tili/num").GetComponent<UILabel>();
        lb_gold = Find("AnchorCenter/gold/num").GetComponent<UILabel>();
        lb_resurrection = Find("AnchorCenter/resurrection/num").GetComponent<UILabel>();
        obj_gold = Find("AnchorCenter/gold");
        obj_resurrection = Find("AnchorCenter/resurrection");
        obj_tili = Find("AnchorCenter/tili");
        title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();
        Register("AnchorCenter/BG/btn_close").onClick = OnClickClose;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            Init();
        }
    }

    /// <summary>
    /// Items are removed before the callback runs, so the callback sees an empty list.
    /// </summary>
    public override void Close()
    {
        base.Close();
        RemoveAll();
        Logger.Debug("action == " + action);
        if (action != null)
        {
            action();
        }
    }

    public void Init()
    {
        UpdateBtnState();
        
        ConfigMultilingualData mulData;
        // Each of the three types has its own title entry; any other type keeps the previous
        // title.
        if (type == ConfigPurchaseDataMgr.PurchaseType.Gold)
        {
            mulData = ConfigMultilingualDataMgr.Get(34);
            if (mulData != null)
            {
                title.text = mulData.value;
            }
        }
        else if (type == ConfigPurchaseDataMgr.PurchaseType.Diamond)
        {
            mulData = ConfigMultilingualDataMgr.Get(35);
            if (mulData != null)
            {
                title.text = mulData.value;
            }
        }
        else if (type == ConfigPurchaseDataMgr.PurchaseType.Tili)
        {
            mulData = ConfigMultilingualDataMgr.Get(36);
            if (mulData != null)
            {
                title.text = mulData.value;
            }
        }

        // The scroll view and clip region are reset before cloning. The 727-wide clip fits three
        // items at 242 spacing.
        m_scroll_view.ResetPosition();
        m_scroll_view.transform.localPosition = new Vector3(0.0f, -30.0f, 0.0f);
        m_scroll_panel.baseClipRegion = new Vector4(0.0f, 0.0f, 727.0f, 380.0f);
        m_scroll_panel.clipOffset = new Vector2(0.0f, 0.0f);
        List<ConfigPurchaseData> dataList = ConfigPurchaseDataMgr.GetPurchaseDataByType(this.type, ConfigPurchaseDataMgr.ShopType.Shop);

        for (int i = 0; i < dataList.Count; i++)
        {
            GameObject itemObj = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
            // Items are spaced 242 apart from -242, so i = 0, 1, 2, 3 sit at -242, 0, 242 and 484.
            itemObj.transform.localPosition = new Vector3(startPositionX + interval * i, 7.0f, 0.0f);
            m_shopItemList.Add(new ShopItem(itemObj, dataList[i]));
            itemObj.SetActive(true);
        }
        // The template is hidden after cloning so that it does not show in the list; each clone is
        // activated explicitly above.
        m_ItemPrefab.SetActive(false);

        this.RefleshNum();
        
        // Three or fewer items all fit inside the clip region, so dragging is turned off.
        if (m_shopItemList.Count <= 3)
        {
            m_scroll_view.enabled = false;
        }
        else
        {
            m_scroll_view.enabled = true;
        }
    }

    public void RefleshNum()
    {
        lb_gold.text = string.Format("{0}", GameData.gold);
        lb_resurrection.text = string.Format("{0}", GameData.diamond);
        // When tili_infinite is nonzero, multilingual text 37 is shown instead of the number.
        if (GameData.globalData.tili_infinite == 0)
        {
            lb_tili.text = string.Format("{0}", GameData.globalData.tili);
        }
        else
        {
            lb_tili.text = ConfigMultilingualDataMgr.Get(37).value;
        }
    }

    private void UpdateBtnState()
    {
    }

    #endregion

    #region func

    /// <summary>
    /// 打开
    /// </summary>
    /// <param name="m_type"> 商店类型 </param>
    /// <param name="m_action"> 关闭时回调 </param>
    public void OpenByType(ConfigPurchaseDataMgr.PurchaseType m_type, Action m_action = null, bool isAuto = false)
    {
        // Open leads to OnActive and Init, which read the type stored here.
        type = m_type;
        action = m_action;
        this.isAuto = isAuto;
        RemoveAll();
        Open();
    }

    /// <summary>
    /// Rebuilds the list for another type without reopening the window, keeping the current close
    /// callback.
    /// </summary>
    public void SwitchToType(ConfigPurchaseDataMgr.PurchaseType m_type)
    {
        type = m_type;
        RemoveAll();
        Init();
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        RemoveAll();
        // Game speed is reset only on the close-button path, not in Close itself.
        Time.timeScale = 1;
    }

    public void RemoveAll()
    {
        if (m_shopItemList.Count > 0)
        {
            for (int i = 0; i < m_shopItemList.Count; i++)
            {
                m_shopItemList[i].Destroy();
            }
            m_shopItemList.Clear();
            // Unused assets are unloaded only when something was actually destroyed.
            Resources.UnloadUnusedAssets();
        }
    }

    public void RewardForPurchase(ConfigPurchaseData m_cpd)
    {
        // Close runs any stored callback first. The RewardWindow close handle then reopens the
        // shop with plain Open, which keeps the current type and callback.
        Close();
        SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            SingletonWindow<ShopWindow>.Instance.Open();
        });

        // The gifts granted come from the m_cpd argument, while the price, id and quota checks
        // read ConfigPurchaseDataMgr.CurPurchaseData.
        ConfigPurchaseData cpd = ConfigPurchaseDataMgr.CurPurchaseData;
        if (cpd.price_type == 2)
        {
            // Each gift is added to GameData and reported through PluginRequest.GetItem.
            List<ConfigPurchaseData.GiftData> gift = m_cpd.GetGiftItems();
            if (gift != null)
            {
                for (int i = 0; i < gift.Count; i++)
                {
                    ConfigPurchaseData.GiftData data = gift[i];
                    GameData.AddItem(data.base_id, gift[i].num);
                    ConfigItemData itemData = ConfigItemDataMgr.Get(data.base_id);
                    PluginRequest.Instance.GetItem(data.base_id.ToString(), itemData.name, gift[i].num, "快速购买获得");
                }
            }
            //直接扣除消耗
            //处理特殊物品：永久双倍金币
            if (cpd.GetGiftItems() != null && cpd.GetGiftItems()[0].base_id == 12)
            {
                // The price is divided by 100 with integer division, so 650 deducts 6 from item 1.
                // doublegold_infinite is set to 2 for this gift.
                GameData.SetItemNum(1, GameData.GetItemNum(1) - cpd.price / 100);
                GameData.globalData.doublegold_infinite = 2;
                PluginRequest.Instance.ConsumeItem("1", "钻石", cpd.price / 100, "购买永久双倍金币");
            }
            else
            {
                GameData.SetItemNum(1, GameData.GetItemNum(1) - cpd.price / 100);
                ConfigItemData itemData = ConfigItemDataMgr.Get(cpd.GetFirstItemId());
                PluginRequest.Instance.ConsumeItem("1", "钻石", cpd.price / 100, "购买" + itemData.name); 
            }
        }
        // These two purchase ids set tili_infinite, which makes RefleshNum show text instead of a
        // count.
        if (cpd.id == 40060303 ||
                cpd.id == 40060801)
        {
            GameData.globalData.tili_infinite = 1;
        }
        //购买的限购物品需要存数据
        if (cpd.quota != 0)
        {
            // For limited items, a record from the same day gets its buy_num increased. An older
            // record restarts at 1 with the current time, and a missing record is created that
            // way.
            PurchaseData mPurchaseData = GameData.GetPurchaseDataById(cpd.id);
            if (mPurchaseData != null)
            {
                if (GameMgr.DiffDay(mPurchaseData.buy_timestamp) == 0)
                {
                    mPurchaseData.buy_num = mPurchaseData.buy_num + 1;
                    GameData.SetPurchaseData(mPurchaseData.purchase_id, mPurchaseData.buy_num);
                }
                else
                {
                    GameData.SetPurchaseData(mPurchaseData.purchase_id, (int)Clock.Instance.seconds, 1);
                }
            }
            else
            {
                GameData.SetPurchaseData(cpd.id, (int)Clock.Instance.seconds, 1);
            }
        }
    }

    public void DelayForPurchase()
    {
        // Runs on this window's coroutine host, so the delay depends on that object staying
        // active.
        this.StartCoroutine(PayForPurchase());
    }

    IEnumerator PayForPurchase()
    {        
        // After 1.6 seconds the purchase is sent again only if the MessageBox is still open;
        // purchaseAction is set first.
        yield return new WaitForSeconds(1.6f); 
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(curPurchase, string.Empty);
        }
    }

    /// <summary>
    /// Refreshes each existing item in place without rebuilding the list.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < m_shopItemList.Count; i++)
            m_shopItemList[i].Refresh();
    }
    #endregion
}
