/*
 * Shows a gift-bag popup that, on each activation, clones a gift panel and a hidden page dot for
 * each main-window gift id (capped at one) and titles it with the gift at the current index. The
 * arrow buttons tween every panel by one 650-unit page, and the buy button stays hidden until
 * ScrollEnd or the centering callback settles the index. Buying stores the chosen
 * ConfigPurchaseData in ConfigPurchaseDataMgr.CurPurchaseData before calling the purchase plugin,
 * and BuyGiftBagSuc reads that record to grant items and update GameData. Close destroys all
 * clones, so the next activation rebuilds from empty lists.
 */
#region using
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#endregion

/// <summary>
/// 礼包窗口 
/// </summary>
public class GiftBagMainWindow : SingletonWindow<GiftBagMainWindow>
{
    /// <summary>
    /// Parent (the scroll view's Grid) for the cloned gift panels; m_ItemPrefab is a scene object
    /// used as the template and hidden after cloning.
    /// </summary>
    GameObject m_ItemList;
    GameObject m_ItemPrefab;
    UIScrollView m_scroll_view;
    UIPanel m_scroll_panel;

    /// <summary>
    /// Raises OnUICenterFinished when the grid settles on a child; that child's name carries its
    /// index.
    /// </summary>
    UICenterOnChild uiCenter;

    UILabel title;
    GameObject btn_close;

    GameObject btn_buy;
    GameObject btn_left;
    GameObject btn_right;
    GameObject point;
    GameObject content;

    /// <summary>
    /// X of the first gift panel; each next panel sits interval further right, so panel i is at
    /// startPositionX + 650 * i.
    /// </summary>
    float startPositionX = 0f;
    /// <summary>
    /// index is the shown gift's position in the config id list and in m_giftItemList; count is how
    /// many panels were built, and the arrow handlers keep index within 0..count-1.
    /// </summary>
    int index;
    int count;

    /// <summary>
    /// 650 matches both the clip width set in Init and the shift used by the arrow buttons, so one
    /// click moves exactly one page.
    /// </summary>
    float interval = 650;

    /// <summary>
    /// Only Init adds to these lists, one panel and one dot per pass, and RemoveAll clears both, so
    /// they always have the same length; RemoveAll and the arrow handlers rely on that when they
    /// index one list by the other's count.
    /// </summary>
    List<GiftBagItem> m_giftItemList = new List<GiftBagItem>();
    List<GameObject> m_pointList = new List<GameObject>();

    public GiftBagMainWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle { get { return "GiftBagMainWindow"; } }

    protected override void OnStart()
    {
        base.OnStart();
        m_ItemList = Find("AnchorCenter/SCV_Items/Grid");
        m_scroll_view = Find<UIScrollView>("AnchorCenter/SCV_Items");
        m_scroll_panel = Find<UIPanel>("AnchorCenter/SCV_Items");

        m_ItemPrefab = Find("AnchorCenter/Item");
        title = Find<UILabel>("AnchorCenter/Bg/title/lab_title");
        uiCenter = Find<UICenterOnChild>("AnchorCenter/SCV_Items/Grid");

        point = Find("AnchorCenter/Panel/point");
        content = Find("AnchorCenter/Panel");

        btn_close = Find("AnchorCenter/Bg/btn_close");
        btn_buy = Find("AnchorCenter/Panel/btn-buy");
        btn_left = Find("AnchorCenter/Bg/btn_left");
        btn_right = Find("AnchorCenter/Bg/btn_right");

        // Handlers are wired once here; OnActive rebuilds the content on every activation, so
        // per-gift objects are not hooked up in this method.
        Register(btn_close).onClick = OnClickClose;
        Register(btn_buy).onClick = OnClickBtnBuy;
        Register(btn_left).onClick = OnClickBtnLeft;
        Register(btn_right).onClick = OnClickBtnRight;

        m_scroll_view.onDragStarted = OnDragStar;
        uiCenter.onFinished = OnUICenterFinished;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            SoundManager.PlayAudio("sys_winfly");

            // Init appends to the item lists, so it depends on Close having emptied them through
            // RemoveAll before the next activation.
            Init();
        }
    }

    public override void Close()
    {
        base.Close();
        // Destroys the cloned panels and dots after the base close, so reopening the window starts
        // from empty lists.
        RemoveAll();
    }

    void Init()
    {
        List<int> dataIds = ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts();
        // count is the id total capped at 1: three ids give count 1 and one panel, one id gives
        // one panel, and an empty list gives count 0 and no panels.
        count = dataIds.Count <= 1 ? dataIds.Count : 1;

        for (int i = 0; i < count; i++)
        {
            GameObject itemGo = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
            itemGo.transform.localPosition = new Vector3(startPositionX + interval * i, 7, 0);
            m_giftItemList.Add(new GiftBagItem(itemGo, ConfigGiftBagUIDataMgr.Get(dataIds[i])));
            itemGo.name = string.Format("GiftItem_{0}", i);
            itemGo.SetActive(true);
            GameObject pointGo = Utils.Instantiate(point, content.transform);
            // Dot x uses integer arithmetic: with count 1 the only dot sits at 0, and the same
            // formula with count 3 would give 45, 90 and 135. Dots are created hidden.
            pointGo.transform.localPosition = new Vector3((45 * (count - 1)) / 2 + 45 * i, -194, 0);
            m_pointList.Add(pointGo);

            pointGo.SetActive(false);
        }
        // The scene templates are hidden after cloning so only the clones show; each clone's own
        // active state is set explicitly above.
        m_ItemPrefab.SetActive(false);
        point.SetActive(false);

        // Resets scroll state and pins the position, clip region (650 x 340, one page wide) and
        // clip offset, so every activation starts on the first panel.
        m_scroll_view.ResetPosition();
        m_scroll_view.transform.localPosition = new Vector3(11, -20, 0);
        m_scroll_panel.baseClipRegion = new Vector4(0, 0, 650, 340);
        m_scroll_panel.clipOffset = new Vector2(-13, 0);
        index = 0;
        // UpdatePointState reads element index of the config id list for the title, so that list
        // needs at least one id here.
        UpdatePointState(index);

        // With the scroll view component disabled, paging is driven by the arrow buttons, which
        // tween the panels themselves rather than the scroll view.
        m_scroll_view.enabled = false;
    }


    void OnClickClose(GameObject go)
    {
        Logger.Debug("OnClickClose");
        Close();
    }

    void OnClickBtnBuy(GameObject go)
    {
        // The id is read again from the config manager at index, so this relies on that list
        // having the same order as it had in Init.
        Logger.Debug("OnClickBtnBuy id == " + ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts()[index]);
        ConfigPurchaseData purchaseData =
            ConfigPurchaseDataMgr.Get(ConfigGiftBagUIDataMgr.Get(ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts()[index]).purchase_id);
        // Order matters: CurPurchaseData and purchaseAction are set before Purchase, because
        // BuyGiftBagSuc later reads CurPurchaseData, not its argument, to decide what to grant.
        ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPermanentGift;
        PluginRequest.Instance.Purchase(purchaseData, string.Empty);

    }

    void OnClickBtnLeft(GameObject go)
    {
        Logger.Debug("OnClickBtnLeft");
        // At the last panel the click is ignored; with one panel (index 0, count 1) it always
        // returns here.
        if (index == count - 1)
        {
            return;
        }
        index++;
        // The buy button hides during the slide; ScrollEnd shows it again and refreshes the dots
        // and title after 0.5 s, the same length as each DOMove tween.
        btn_buy.SetActive(false);
        StartCoroutine(ScrollEnd());
        for (int i = 0; i < m_pointList.Count; i++)
        {
            // A negative shift slides every panel left by one page, bringing panel index+1 to
            // where panel index was. The loop bound is the dot count, which equals the panel
            // count.
            m_giftItemList[i].DOMove(-650);
        }
    }

    void OnClickBtnRight(GameObject go)
    {
        Logger.Debug("OnClickBtnRight");
        // At the first panel the click is ignored; otherwise every panel slides right by one page.
        if (index == 0)
        {
            return;
        }
        index--;
        btn_buy.SetActive(false);
        for (int i = 0; i < m_pointList.Count; i++)
        {
            m_giftItemList[i].DOMove(650);
        }
        StartCoroutine(ScrollEnd());
    }

    void OnUICenterFinished()
    {
        Logger.Debug("OnUICenterFinished name == " + uiCenter.centeredObject.name);
        // Recovers the index from the clone name set in Init: "GiftItem_2" splits into "GiftItem"
        // and "2", giving index 2. A name with no underscore leaves index unchanged, and a
        // non-numeric suffix makes int.Parse throw a FormatException.
        string[] names = uiCenter.centeredObject.name.Split('_');
        if (names.Length > 1)
        {
            index = int.Parse(names[1]);
        }
        btn_buy.SetActive(true);
        UpdatePointState(index);
    }

    /// <summary>
    /// Hides the buy button while a drag runs; OnUICenterFinished shows it again once centering
    /// completes.
    /// </summary>
    void OnDragStar()
    {
        Logger.Debug("OnDragStar");
        btn_buy.SetActive(false);
    }

    public void RemoveAll()
    {
        // Dots are destroyed by the panel index, so this relies on both lists having equal length.
        // Unused assets are unloaded only when something was destroyed.
        if (m_giftItemList.Count > 0)
        {
            for (int i = 0; i < m_giftItemList.Count; i++)
            {
                m_giftItemList[i].Destroy();
                UnityEngine.Object.Destroy(m_pointList[i]);
            }
            m_giftItemList.Clear();
            m_pointList.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// The parameter shadows the index field. The selected dot is white at full scale and every
    /// other dot black at 0.8 scale; the title then shows the gift_name of the config entry at
    /// index.
    /// </summary>
    void UpdatePointState(int index)
    {
        for (int i = 0; i < m_pointList.Count; i++)
        {
            if (i == index)
            {
                m_pointList[i].GetComponent<UISprite>().color = Color.white;
                m_pointList[i].transform.localScale = Vector3.one;
            }
            else
            {
                m_pointList[i].GetComponent<UISprite>().color = Color.black;
                m_pointList[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }

        }
        title.text = ConfigGiftBagUIDataMgr.Get(ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts()[index]).gift_name;
    }

    IEnumerator ScrollEnd()
    {
        // 0.5 s matches the DOLocalMove duration in GiftBagItem.DOMove, so the button and dots
        // update when the slide ends.
        yield return new WaitForSeconds(0.5f);
        btn_buy.gameObject.SetActive(true);
        UpdatePointState(index);
    }

    /// <summary>
    /// purData supplies only the name for the analytics event; every grant below follows
    /// ConfigPurchaseDataMgr.CurPurchaseData as set by OnClickBtnBuy. Close runs first, so the gift
    /// panels are destroyed before the grants.
    /// </summary>
    public void BuyGiftBagSuc(ConfigPurchaseData purData)
    {
        SoundManager.PlayAudio("sys_success");
        Close();
        PluginRequest.Instance.OnEvent("常驻_" + purData.name + "购买成功");
        ConfigPurchaseData curPurchaseData = ConfigPurchaseDataMgr.CurPurchaseData;
        // Diamond-priced bundles: every gift item is added, then the count of item 1 drops by
        // price / 100 using integer division (price 600 removes 6), and that spend is reported.
        if (curPurchaseData.price_type == (int)ConfigPurchaseData.PriceType.Diamond)
        {
            if (curPurchaseData.GetGiftItems() != null)
            {
                for (int i = 0; i < curPurchaseData.GetGiftItems().Count; i++)
                {
                    var item = curPurchaseData.GetGiftItems()[i];
                    GameData.AddItem(item.base_id, curPurchaseData.GetGiftItems()[i].num);
                }
            }
            GameData.SetItemNum(1, GameData.GetItemNum(1) - curPurchaseData.price / 100);
            PluginRequest.Instance.ConsumeItem("1", "钻石", curPurchaseData.price / 100, curPurchaseData.name + "_购买");
        }

        #region 礼包功能
        // Only the first gift entry decides the doublegold_infinite flag; later entries are not
        // checked.
        if (curPurchaseData.GetGiftItems() != null)
        {
            var item = curPurchaseData.GetGiftItems()[0];
            if (item.base_id == (int)ItemBaseId.BuyAdPower)
            {
                GameData.globalData.doublegold_infinite = 2;
            }
        }
        // For these two ids the tili_infinite flag is set and an open ShopWindow is refreshed so
        // it reflects the flag at once.
        if (curPurchaseData.id == 40060303 || curPurchaseData.id == 40060801)
        {
            GameData.globalData.tili_infinite = 1;
            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefreshAll();
            }
        }
        else if (curPurchaseData.id == 40060305)
        {
            PluginRequest.Instance.OnEvent("角色购买", "购买水娃成功");
        }
        // Entries from index 1 on are added as items; the first entry is not added, and instead
        // the id from GetFirstItemId() gets player level 1. This id skips the quota and
        // reward-window steps below.
        if (curPurchaseData.id == 40060701)
        {
            var grantItems = curPurchaseData.GetGiftItems();
            if (grantItems != null)
            {
                for (int i = 1; i < grantItems.Count; i++)
                {
                    var item = grantItems[i];
                    GameData.AddItem(item.base_id, grantItems[i].num);
                }
                GameData.SetPlayerLevel(curPurchaseData.GetFirstItemId(), 1);
            }
        }
        else if (curPurchaseData.id != 40060306 && curPurchaseData.id != 40060307)
        {
            // Daily purchase count for quota-limited bundles: a record bought the same day
            // (DiffDay 0) gets buy_num + 1, a record from another day is reset to the current
            // clock seconds with count 1, and a missing record is created with count 1.
            if (curPurchaseData.quota != 0)
            {
                PurchaseData purchaseRecord = GameData.GetPurchaseDataById(curPurchaseData.id);
                if (purchaseRecord != null)
                {
                    if (GameMgr.DiffDay(purchaseRecord.buy_timestamp) == 0)
                    {
                        purchaseRecord.buy_num = purchaseRecord.buy_num + 1;
                        GameData.SetPurchaseData(purchaseRecord.purchase_id, purchaseRecord.buy_num);
                    }
                    else
                    {
                        GameData.SetPurchaseData(purchaseRecord.purchase_id, (int)Singleton<Clock>.Instance.seconds, 1);
                    }
                }
                else
                {
                    GameData.SetPurchaseData(curPurchaseData.id, (int)Singleton<Clock>.Instance.seconds, 1);
                }
            }
            // Sets the current player to the highest level ConfigPlayerLvDataMgr lists for it;
            // every other id in this branch opens RewardWindow with the PURCHASE reward type
            // instead.
            if (curPurchaseData.id == 40060901)
            {
                int maxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
                GameData.SetPlayerLevel(GameData.globalData.curPlayerId, maxLv);
            }
            else
            {
                SingletonWindow<RewardWindow>.Instance.Open((int)ConfigLoginRewardDataMgr.RewardType.PURCHASE, null, string.Empty);
            }
        }
        else if (curPurchaseData.id == 40060306 || curPurchaseData.id == 40060307)
        {
            var grantItems = curPurchaseData.GetGiftItems();
            if (grantItems != null)
            {
                // A player id is unlocked at level 1 only when not yet owned (level 0 or below),
                // and an owned player is skipped; any non-player entry is added as an item and
                // reported.
                for (int i = 0; i < grantItems.Count; i++)
                {
                    var item = grantItems[i];
                    if (ConfigPlayerDataMgr.IsPlayer(item.base_id) && GameData.GetPlayerLevel(item.base_id) <= 0)
                    {
                        GameData.SetPlayerLevel(grantItems[i].base_id, 1);
                    }
                    else if (!ConfigPlayerDataMgr.IsPlayer(item.base_id))
                    {
                        GameData.AddItem(grantItems[i].base_id, grantItems[i].num);
                        ConfigItemData configItemData = ConfigItemDataMgr.Get(grantItems[i].base_id);
                        PluginRequest.Instance.GetItem(grantItems[i].base_id.ToString(), configItemData.name, grantItems[i].num, "充值获得");

                    }
                }
            }
            // Sets Buy_Player_Flag to Have if any Player-type login reward's item is now at level
            // 1 or above; the loop stops at the first match and otherwise leaves the flag as it
            // was.
            List<ConfigLoginRewardData> loginRewards = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
            for (int i = 0; i < loginRewards.Count; i++)
            {
                if (loginRewards[i].type == (int)PlayerOrPetType.Player)
                {
                    if (GameData.GetPlayerLevel(loginRewards[i].item_id) >= 1)
                    {
                        GameData.signData.Buy_Player_Flag = (int)PlayerOrPet_Flag.Have;
                        break;
                    }
                }
            }
        }
        #endregion

        // Refreshes the main window's top-left buttons only when that window exists and is open.
        if (SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened)
        {
            SingletonWindow<MainWindow>.ms_instance.btns_tl.Reflesh();

        }
    }

    /// <summary>
    /// One gift page: wraps a cloned panel and its config data, fills the price labels and reward
    /// icons once at construction, and later moves or destroys the panel on request.
    /// </summary>
    public class GiftBagItem
    {
        private GameObject m_panel;
        private UILabel lb_init_price;
        private UILabel lb_price;
        private UISprite sp_1;
        private UISprite sp_2;
        private ConfigGiftBagUIData m_data;
        private GameObject item;

        /// <summary>
        /// Reward icon wrappers built by Refresh, one per gift entry.
        /// </summary>
        private List<RewardWindow.RewardItem> rewardItemList = new List<RewardWindow.RewardItem>();

        public GiftBagItem(GameObject panel, ConfigGiftBagUIData data)
        {
            m_panel = panel;
            m_data = data;
            // Init must run before Refresh, because Refresh writes to the labels and clones the
            // template that Init looks up.
            Init();
            Refresh();
        }

        private void Init()
        {
            lb_init_price = Utils.Find<UILabel>(m_panel, "lb_init_price");
            lb_price = Utils.Find<UILabel>(m_panel, "lb_price");
            item = Utils.Find(m_panel, "Item");
        }


        private void Refresh()
        {
            ConfigMultilingualData multilingualData = ConfigMultilingualDataMgr.Get((int)MultilingualIdType.NoneSale);
            ConfigMultilingualData multilingualData2 = ConfigMultilingualDataMgr.Get((int)MultilingualIdType.moneyunit);
            ConfigMultilingualData multilingualData3 = ConfigMultilingualDataMgr.Get((int)MultilingualIdType.Buy);
            ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(m_data.purchase_id);

            // With no purchase record for purchase_id, the labels and icons are left as the
            // template has them.
            if (purchaseData != null)
            {
                #region 现价

                // Prices are shown in hundredths with integer division: 600 gives prefix + "6" +
                // unit, 199 gives "1", 55 gives "0.5", 5 gives "0.05", and 0 clears the label.
                if (purchaseData.price == 0)
                {
                    lb_price.text = string.Empty;
                }
                else if (purchaseData.price >= 100)
                {
                    lb_price.text = string.Format("{0}{1}{2}", multilingualData3.value, purchaseData.price / 100,
                        multilingualData2.value);
                }
                else if (purchaseData.price >= 10)
                {
                    lb_price.text = string.Format("{0}0.{1}{2}", multilingualData3.value, purchaseData.price / 10,
                        multilingualData2.value);
                }
                else
                {
                    lb_price.text = string.Format("{0}0.0{1}{2}", multilingualData3.value, purchaseData.price, multilingualData2.value);
                }
                #endregion

                #region 原价

                // The original price uses the same hundredths formatting, with the NoneSale text
                // as prefix instead of the Buy text.
                if (purchaseData.init_price == 0)
                {
                    lb_init_price.text = string.Empty;
                }
                else if (purchaseData.init_price >= 100)
                {
                    lb_init_price.text = string.Format("{0}{1}{2}", multilingualData.value, purchaseData.init_price / 100,
                        multilingualData2.value);
                }
                else if (purchaseData.init_price >= 10)
                {
                    lb_init_price.text = string.Format("{0}0.{1}{2}", multilingualData.value, purchaseData.init_price / 10,
                        multilingualData2.value);
                }
                else
                {
                    lb_init_price.text = string.Format("{0}0.0{1}{2}", multilingualData.value, purchaseData.init_price, multilingualData2.value);
                }
                #endregion


                #region Item

                List<ConfigPurchaseData.GiftData> giftData = purchaseData.GetGiftItems();

                // Each gift entry gets a clone of the Item template scaled 1.2 at x = 147 + 75 *
                // i, so the third entry (i = 2) sits at x 297. GetGiftItems() must not return null
                // here.
                for (int i = 0; i < giftData.Count; i++)
                {
                    GameObject go = Utils.Instantiate(item, m_panel.transform);
                    go.name = string.Format("GiftItem_{0}", i);
                    go.SetActive(true);
                    pbRewardItem rewardData = new pbRewardItem();
                    rewardData.base_id = purchaseData.GetGiftItems()[i].base_id;
                    rewardData.num = purchaseData.GetGiftItems()[i].num;

                    RewardWindow.RewardItem itemTmp = new RewardWindow.RewardItem(go, rewardData);

                    go.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    go.transform.localPosition = new Vector3(147 + 75 * i, 12, 0);

                    rewardItemList.Add(itemTmp);

                }

                item.SetActive(false);
                #endregion
            }
        }

        public void Destroy()
        {
            // Destroys the cloned panel through Utils.SafeDestroy, which takes the field by
            // reference.
            Utils.SafeDestroy(ref m_panel);
        }

        public void DOMove(float moveX)
        {
            m_panel.transform.localPosition = new Vector3(m_panel.transform.localPosition.x, m_panel.transform.localPosition.y, m_panel.transform.localPosition.z);
            // Tweens from the current local x by moveX over 0.5 s, so x 0 with moveX -650 ends at
            // -650; y and z stay the same.
            m_panel.transform.DOLocalMove(new Vector3(m_panel.transform.localPosition.x + moveX, m_panel.transform.localPosition.y, m_panel.transform.localPosition.z), 0.5f);
        }
    }

}
