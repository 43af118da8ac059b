/*
 * Runs the level-up panel for the current player: it shows level stats, skill, talents and star
 * rating, and offers level-up, one-step max level-up and buy buttons. When the window activates it
 * takes two position tweens from the content, slides the panel in and fills the widgets from
 * config tables and GameData. Closing slides the panel out, then hands control back to the main
 * window's player view. Level-up spends gold or an item directly; when gold is short it goes to a
 * purchase request or the gold shop, and the static success methods grant purchased items, pay
 * costs and advance the player. Player-change and player-switch events redraw the widgets while
 * the window is open; the ismoving and isCanClick flags block some clicks during slides and the
 * level-up effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// A single shared instance is reached through SingletonWindow&lt;LevelupWindow&gt;.Instance, which
/// the static level-up paths use to get the bundle name for the guide.
/// </summary>
public class LevelupWindow : SingletonWindow<LevelupWindow>
{
    /// <summary>
    /// Run at the end of each slide-in. OpenWithCB sets it and nothing here clears it, so later
    /// opens run the same callback until OpenWithCB replaces it.
    /// </summary>
    private Action open_end_cb;
    /// <summary>
    /// True while a slide-in or slide-out tween is running; the return button ignores clicks while
    /// it is set.
    /// </summary>
    private bool ismoving = false;

    private ConfigPurchaseData curPurchase;

    /// <summary>
    /// The "AnchorR" root; the level-up effect is created as its child.
    /// </summary>
    private GameObject obj = null;
    private GameObject content = null;
    /// <summary>
    /// Created the first time PlayEffect runs, then reused and only shown or hidden.
    /// </summary>
    private GameObject effect = null;
    private UILabel oilNum = null;
    private UILabel goldNum = null;
    private UILabel speedNum = null;
    private UILabel scoreNum = null;
    private UILabel speedupNum = null;
    private UISlider oilSli = null;
    private UISlider goldSli = null;
    private UISlider speedSli = null;
    private UISlider scoreSli = null;
    private UISlider speedupSli = null;
    private GameObject skill1 = null;
    private GameObject talent1 = null;
    private GameObject talent2 = null;
    private GameObject talent3 = null;
    /// <summary>
    /// Shared tooltip for the skill and talent icons; it is moved under whichever icon is pressed.
    /// </summary>
    private GameObject desc = null;
    private GameObject Btn_levelup = null;
    private GameObject Btn_maxlevelup = null;

    /// <summary>
    /// Slide-out tween, the first TweenPosition on the content object; its duration sets how long
    /// CloseWithCb waits.
    /// </summary>
    private TweenPosition firstTP;
    /// <summary>
    /// Slide-in tween, the second TweenPosition on the content object; its duration sets how long
    /// Reflesh waits before calling open_end_cb.
    /// </summary>
    private TweenPosition secondTP;

    /// <summary>
    /// Cleared for one second by PlayEffect; the max level-up and buy buttons do nothing while it
    /// is false.
    /// </summary>
    public bool isCanClick = true;

    private Vector3 startPos = new Vector3(-500, -105, 0);
    private Vector3 endPos = new Vector3(150, -105, 0);
    private UILabel LabName;
    private UILabel LabLv;
    private GameObject star;
    private GameObject Btn_buy1;
    private GameObject Btn_buy2;

    /// <summary>
    /// Places the window on the Panel2 layer.
    /// </summary>
    public LevelupWindow() : base(WindowDef.LayerType.Panel2)
    { }

    public override string Bundle
    {
        // The same string is passed to GuideWindow.DoGuiGuide after a level-up, to tell the guide
        // which window the step belongs to.
        get { return "LevelupWindow"; }
    }

    protected override void OnStart()
    {
        base.OnStart();
        LabName = Find<UILabel>("AnchorR/content/Bg/name");
        LabLv   = Find<UILabel>("AnchorR/content/Bg/name/lv");
        star    = Find("AnchorR/content/Bg/star");

        // Static captions are set once here from the multilingual table; RefleshUI fills in the
        // values that change.
        Find<UILabel>("AnchorR/content/Bg/title1").text = ConfigMultilingualDataMgr.Get(22).value;
        Find<UILabel>("AnchorR/content/Bg/title2").text = ConfigMultilingualDataMgr.Get(6).value;
        Find<UILabel>("AnchorR/content/Bg/title3").text = ConfigMultilingualDataMgr.Get(7).value;
        Find<UILabel>("AnchorR/content/value/oil/name").text = ConfigMultilingualDataMgr.Get(3).value;
        Find<UILabel>("AnchorR/content/value/gold/name").text = ConfigMultilingualDataMgr.Get(23).value;
        Find<UILabel>("AnchorR/content/value/speed/name").text = ConfigMultilingualDataMgr.Get(4).value;
        Find<UILabel>("AnchorR/content/value/score/name").text = ConfigMultilingualDataMgr.Get(24).value;
        Find<UILabel>("AnchorR/content/value/speedup/name").text = ConfigMultilingualDataMgr.Get(5).value;
        Find<UILabel>("AnchorR/content/Bg/levelup/Btn_maxlevelup/label").text = ConfigMultilingualDataMgr.Get(26).value;

        content = Find("AnchorR/content");
        obj = Find("AnchorR");
        oilNum = Find<UILabel>("AnchorR/content/value/oil/cur");
        goldNum = Find<UILabel>("AnchorR/content/value/gold/cur");
        speedNum = Find<UILabel>("AnchorR/content/value/speed/cur");
        scoreNum = Find<UILabel>("AnchorR/content/value/score/cur");
        speedupNum = Find<UILabel>("AnchorR/content/value/speedup/cur");
        oilSli = Find<UISlider>("AnchorR/content/value/oil/curSlider");
        goldSli = Find<UISlider>("AnchorR/content/value/gold/curSlider");
        speedSli = Find<UISlider>("AnchorR/content/value/speed/curSlider");
        scoreSli = Find<UISlider>("AnchorR/content/value/score/curSlider");
        speedupSli = Find<UISlider>("AnchorR/content/value/speedup/curSlider");
        skill1 = Find("AnchorR/content/skill/1");
        talent1 = Find("AnchorR/content/talent/1");
        talent2 = Find("AnchorR/content/talent/2");
        talent3 = Find("AnchorR/content/talent/3");
        desc = Find("AnchorR/content/desc");
        Btn_levelup = Find("AnchorR/content/Bg/levelup/Btn_levelup");
        Btn_maxlevelup = Find("AnchorR/content/Bg/levelup/Btn_maxlevelup");
        Btn_buy1 = Find("AnchorR/content/Bg/buy/Btn_buy1");
        Btn_buy2 = Find("AnchorR/content/Bg/buy/Btn_buy2");
        // Register returns an object whose onClick or onPress delegate is set here; press handlers
        // receive true on press and false on release.
        Register(Find("AnchorR/content/Bg/Btn_return")).onClick = OnClickClose;
        Register(skill1.transform.Find("icon").gameObject).onPress = OnSkillPress;
        // All three talent icons share one handler, which tells them apart by their parent's name
        // ("1", "2", "3", as in the paths above).
        Register(talent1.transform.Find("icon").gameObject).onPress = OnTalentPress;
        Register(talent2.transform.Find("icon").gameObject).onPress = OnTalentPress;
        Register(talent3.transform.Find("icon").gameObject).onPress = OnTalentPress;
        Register(Btn_levelup).onClick = OnLevelupClick;
        Register(Btn_maxlevelup).onClick = OnMaxlevelupClick;
        Register(Btn_buy1).onClick = OnBuy1Click;
        Register(Btn_buy2).onClick = OnBuy2Click;

        //--------------------------------------
        RegisterCb(true);
    }

    /// <summary>
    /// Removes the event subscriptions made at the end of OnStart, so a destroyed window no longer
    /// gets player events.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        //--------------------------------------
        RegisterCb(false);
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            SoundManager.PlayAudio("sys_winpop");
            // Depends on component order: the content must carry at least two TweenPosition
            // components, slide-out first and slide-in second.
            firstTP = content.GetComponents<TweenPosition>()[0];
            secondTP = content.GetComponents<TweenPosition>()[1];

            // Must come after the tween lookups, because Reflesh reads secondTP.duration and Show
            // plays both tweens.
            Reflesh();
        }
    }

    /// <summary>
    /// The normal close: after closing the window it runs the main window's sub-window hide
    /// coroutine and, when that finishes, resets the level-up and create buttons to scale one and
    /// turns the mask off.
    /// </summary>
    public override void Close()
    {
        base.Close();

        //--------------------------------------
        SingletonWindow<MainWindow>.Instance.StartCoroutine(SingletonWindow<MainWindow>.Instance.player.ShowSubWindow(false, null, () =>
        {
            // Undoes state set by the main window when the panel opened; CloseWithCb turned the
            // mask on, so this is where it is turned back off.
            SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(MainWindow_Player.Btn.Levelup, Vector3.one);
            SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(MainWindow_Player.Btn.Create, Vector3.one);
            SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
        }));
    }

    /// <summary>
    /// Closes only the window itself and skips the main-window follow-up that Close runs.
    /// </summary>
    public void _Close()
    {
        base.Close();
    }
    #region events
    //--------------------------------------------------------------
    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // The click sound plays even when a slide is under way, but the close is ignored until the
        // tween ends.
        if (ismoving) return;
        // Slides the panel out first, and only then runs Close, so the main-window reset happens
        // after the animation.
        CloseWithCb(() => 
        {
            Close();
        });
    }

    void OnTalentPress(GameObject go, bool state)
    {
        if (state)
        {
            // Reparents the shared tooltip under the pressed item so the fixed local offset places
            // it beside that item.
            desc.transform.parent = go.transform.parent;
            desc.transform.localPosition = new Vector3(120, 170, 0);
            desc.SetActive(true);
            int pId = GameData.globalData.curPlayerId;
            List<ConfigTalentData> datas = ConfigTalentDataMgr.GetByJob(pId);
            // The parent's name must parse as an integer or int.Parse throws.
            int index = int.Parse(go.transform.parent.gameObject.name);
            // The 1-based index becomes a list index clamped to the list; for example, parent "3"
            // with only two talents reads datas[1].
            var data = datas[Mathf.Clamp(index - 1, 0, datas.Count - 1)];
            Logger.Debug(data.desc);
            // Config text stores line breaks as the two characters backslash and n, and they are
            // turned into real newlines before display.
            desc.transform.Find("label").gameObject.GetComponent<UILabel>().text = data == null ? string.Empty : data.desc.Replace("\\n", "\n");
        }
        else
        {
            desc.SetActive(false);
        }
       
    }

    void OnSkillPress(GameObject go, bool state)
    {
        if (state)
        {
            desc.transform.parent = go.transform.parent;
            desc.transform.localPosition = new Vector3(120, 170, 0);
            desc.SetActive(true);
            int pId = GameData.globalData.curPlayerId;
            int pLv = GameData.GetPlayerLevel(pId);
            // An unowned player has level 0 or less and is treated as level 1, so the skill lookup
            // always asks for a real level.
            pLv = pLv <= 0 ? 1 : pLv;
            ConfigSkillData data = ConfigSkillDataMgr.GetByJob_Lv(pId, pLv);
            // Only the first buff of the skill is used; with no buffs, id 0 is looked up instead.
            var buffData = ConfigBuffDataMgr.Get(data.buffs == null ? 0 : data.buffs[0]);
            // The description is a format string whose {0} receives the buff duration, or 0 when
            // no buff was found.
            desc.transform.Find("label").gameObject.GetComponent<UILabel>().text = data.desc == null ? string.Empty : string.Format(data.desc.Replace("\\n", "\n"), buffData == null ? 0 : buffData.duration);
        }
        else
        {
            desc.SetActive(false);
        }
    }

    /// <summary>
    /// Hooks for the newbie guide to press buttons from code; both handlers ignore the GameObject,
    /// so null is passed.
    /// </summary>
    public void GuideLevelupClick()
    {
        OnLevelupClick(null);
    }

    public void GuideCloseClick()
    {
        OnClickClose(null);
    }

    public void OnLevelupClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OnLevelup();
    }
    
    public void OnMaxlevelupClick(GameObject go)
    {
        // Blocked while the level-up effect's one-second lockout runs.
        if (!isCanClick) return;
        SoundManager.PlayBtnClickSnd();
        OnMaxlevelup();
    }

    public void OnBuy1Click(GameObject go)
    {
        if (!isCanClick) return;
        SoundManager.PlayBtnClickSnd();

        // The two buy buttons differ only in the flag passed to MainWindow_Player.CreatePlayer for
        // the current player.
        MainWindow_Player.CreatePlayer(GameData.globalData.curPlayerId, false);
    }

    public void OnBuy2Click(GameObject go)
    {
        if (!isCanClick) return;
        SoundManager.PlayBtnClickSnd();
        MainWindow_Player.CreatePlayer(GameData.globalData.curPlayerId, true);
    }

    /// <summary>
    /// Levels the current player up by one, paid in gold or in an item depending on the level table
    /// row for the current level. It is static, so guide and purchase code can call it without the
    /// window instance.
    /// </summary>
    public static void OnLevelup()
    {
        int pId = GameData.globalData.curPlayerId;
        var pLvlv = GameData.GetPlayerLevel(pId);
        var maxlv = ConfigPlayerLvDataMgr.GetMaxLv(pId);
        // A level equal to the maximum or above it stops here; both checks together return for any
        // level at or over the maximum.
        if (pLvlv > maxlv) return;//已达到当前角色的最大等级
        if (pLvlv == maxlv) return;//已达到当前角色的最大等级
        ConfigPlayerLvData lvData = ConfigPlayerLvDataMgr.GetData(pId, pLvlv);
        // A row with a positive gold cost is paid in gold; any other row is paid with
        // need_item_num of need_item.
        if (lvData.gold > 0)
        {
            int curGold = GameData.gold;
            if (curGold < lvData.gold)
            {
                // The purchase bind lookup gets the gold shortfall; for example, a cost of 500
                // with 320 held asks for a purchase covering 180.
                int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(2, lvData.gold - curGold);
                ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);
                // The shortfall offer appears only inside the purchase bind time window and only
                // when a purchase id and its data were found; otherwise the gold shop prompt below
                // is used.
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)(Singleton<Clock>.Instance.seconds))
                    && purchaseId != 0 && purData != null)
                {
                    ConfigTipsData data = ConfigTipsDataMgr.Get(10031);
                    // sdk_logic picks the flow: 0 asks first and buys on confirm, 1 shows the same
                    // dialog and also calls DelayClickLevelUp on the main window at once, 2 buys
                    // straight away.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        // Prices are divided by 100 with integer division, so 600 displays as 6.
                        MessageBox.Open(data.caption,
                            string.Format(data.content, purData.name, purData.name, purData.GetFirstItemNum()).Replace("\\n", "\n"),
                            string.Format("￥ {0}元", purData.price / 100),
                            null,
                            MessageBox.Mode.Ok,
                            arr =>
                            {
                                // The chosen purchase and the level-up action tag are both set
                                // before Purchase is called.
                                ConfigPurchaseDataMgr.CurPurchaseData = purData;

                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
                                PluginRequest.Instance.Purchase(purData);         
                            },
                            null,
                            null);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(data.caption,
                           string.Format(data.content, purData.name, purData.name, purData.GetFirstItemNum()).Replace("\\n", "\n"),
                           string.Format("￥ {0}元", purData.price / 100),
                           null,
                           MessageBox.Mode.Ok,
                           arr =>
                           {
                               ConfigPurchaseDataMgr.CurPurchaseData = purData;

                               PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
                               PluginRequest.Instance.Purchase(purData);   
                           },
                           null,
                           null);
                     
                        // This mode sets the current purchase right away as well as in the confirm
                        // callback.
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;
                        SingletonWindow<MainWindow>.Instance.DelayClickLevelUp();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        // No dialog in this mode: the purchase request goes out at once.
                        ConfigPurchaseDataMgr.CurPurchaseData = purData;

                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
                        PluginRequest.Instance.Purchase(purData);
                    }
                }
                else
                {
                    // Outside the bind window, or with no matching purchase, the player gets an
                    // OkCancel prompt whose callback opens the shop on the gold tab.
                    ConfigTipsData data = ConfigTipsDataMgr.Get(10003);
                    MessageBox.Open(data.caption, data.content.Replace("\\n", "\n"), MessageBox.Mode.OkCancel, args => 
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
                    }, null, null);
                }
            }
            else
            {
                // Enough gold: the cost is subtracted from GameData.gold before the level change
                // is recorded.
                SoundManager.PlayAudio("sys_success");
                GameData.gold = curGold - lvData.gold;
                GameData.SucceedLevelup(pId);//角色升级

                // Reports the spend with item id "2", the id this window also uses for the gold
                // icon and balance.
                PluginRequest.Instance.ConsumeItem("2", "金币", lvData.gold, "角色升级");

                // A level-up moves the newbie guide on only when a guide exists and no guide step
                // is currently shown.
                if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
                {
                    GuideWindow.DoGuiGuide(SingletonWindow<LevelupWindow>.Instance.Bundle);
                }
            }
        }
        else
        {
            // Item path: the held count of need_item is compared with need_item_num.
            int itemNum = GameData.GetItemNum(lvData.need_item);
            if (itemNum < lvData.need_item_num)
            {
                ConfigTipsData data = ConfigTipsDataMgr.Get(10010);
                // Not enough items: an OK-only tip is shown, and its callback does nothing.
                MessageBox.Open(data.caption, data.content.Replace("\\n", "\n"), MessageBox.Mode.Ok, args => { }, null,
                    null);
            }
            else
            {
                // The items are taken by adding a negative amount before the level change is
                // recorded.
                GameData.AddItem(lvData.need_item, -lvData.need_item_num);
                GameData.SucceedLevelup(pId);//角色升级
                PluginRequest.Instance.ConsumeItem(lvData.need_item.ToString(), ConfigItemDataMgr.Get(lvData.need_item).name, lvData.need_item_num, "角色升级");

                if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
                {
                    GuideWindow.DoGuiGuide(SingletonWindow<LevelupWindow>.Instance.Bundle);
                }
            }
        }
    }
    /// <summary>
    /// Starts the one-step purchase to the maximum level; nothing changes here, and levels are
    /// granted only in SucceedLevelupMax.
    /// </summary>
    public static void OnMaxlevelup()
    {
        int pId = GameData.globalData.curPlayerId;
        var pLvlv = GameData.GetPlayerLevel(pId);
        var maxlv = ConfigPlayerLvDataMgr.GetMaxLv(pId);
        ConfigPlayerData pData = ConfigPlayerDataMgr.Get(pId);
        ConfigPlayerLvData lvData = ConfigPlayerLvDataMgr.GetData(pId, pLvlv);
        if (pLvlv >= maxlv) return;//已达到当前角色的最大等级

        // The purchase id comes from the "one_key_levelup" constant; RefleshUI reads the same
        // constant to price the button.
        int purId = ConfigConstantDataMgr.GetInt("one_key_levelup");
        ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purId);
        ConfigPurchaseDataMgr.CurPurchaseData = purData;

        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
        PluginRequest.Instance.Purchase(purData);
    }

    /// <summary>
    /// Finishes a purchased unlock: it grants the purchase's first item, subtracts the player's
    /// listed cost from the matching item count, and then records the new player. The layout of
    /// pData.cost depends on get_way.
    /// </summary>
    public void SucceedCreatePlayer(ConfigPurchaseData purData)
    {
        ConfigPlayerData pData = ConfigPlayerDataMgr.Get(GameData.globalData.curPlayerId);
        // The grant comes first, so the cost below is taken from a count that already includes the
        // purchased items.
        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
        ConfigItemData itemData = ConfigItemDataMgr.Get(purData.GetFirstItemId());
        if(itemData!=null){
        	PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(), itemData.name, purData.GetFirstItemNum(),"充值获得");
        }
        // For sign-or-buy and buy players, cost[0] is the item id and cost[1] the amount; only ids
        // 2 and 1 are reported to the plugin.
        if (pData.get_way == (int)ConfigPlayerData.GetWay.SignOrBuy || pData.get_way == (int)ConfigPlayerData.GetWay.Buy)
        {
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(pData.cost[0]) + " last num = " + (GameData.GetItemNum(pData.cost[0]) - pData.cost[1]));
            GameData.SetItemNum(pData.cost[0], GameData.GetItemNum(pData.cost[0]) - pData.cost[1]);
            if (pData.cost[0] == 2)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", pData.cost[1], "角色购买");
            }
            else if (pData.cost[0] == 1)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", pData.cost[1], "角色购买");
            }
        }
        else if (pData.get_way != (int)ConfigPlayerData.GetWay.FragmentOrBuy)
        {
            // For get ways other than these three, the item id is cost[1] and the amount cost[2].
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(pData.cost[1]) + " last num = " + (GameData.GetItemNum(pData.cost[1]) - pData.cost[2]));
            GameData.SetItemNum(pData.cost[1], GameData.GetItemNum(pData.cost[1]) - pData.cost[2]);
            if (pData.cost[1] == 2)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", pData.cost[2], "角色购买");
            }
            else if (pData.cost[1] == 1)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", pData.cost[2], "角色购买");
            }
        }
        else if (pData.get_way == (int)ConfigPlayerData.GetWay.FragmentOrBuy)
        {
            Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(pData.cost[2]) + " last num = " + (GameData.GetItemNum(pData.cost[2]) - pData.cost[3]*(10 - GameData.GetItemNum(pData.cost[0]))));
            // For fragment-or-buy players, cost[2] is the item id and the amount is cost[3] times
            // (10 minus the held count of cost[0]); for example, cost[3] of 5 with 7 held takes
            // 15.
            GameData.SetItemNum(pData.cost[2], GameData.GetItemNum(pData.cost[2]) - pData.cost[3] * (10 - GameData.GetItemNum(pData.cost[0])));
            if (pData.cost[2] == 2)
            {
                PluginRequest.Instance.ConsumeItem("2", "金币", pData.cost[3] * GameData.GetItemNum(pData.cost[0]), "角色购买");
            }
            else if (pData.cost[2] == 1)
            {
                PluginRequest.Instance.ConsumeItem("1", "钻石", pData.cost[3] * GameData.GetItemNum(pData.cost[0]), "角色购买");
            }
        }
       
        if (pData.get_way == (int)ConfigPlayerData.GetWay.FragmentOrBuy)
        {
            // The cost[0] item count is reset to 0 only after the deduction above has read it.
            GameData.SetItemNum(pData.cost[0], 0);
        }
        // The creation is recorded only after every item change above.
        GameData.SucceedCreatePlayer(GameData.globalData.curPlayerId);//角色创建
    }

    /// <summary>
    /// Finishes a purchased single level-up: it grants the purchase's first item, takes the level's
    /// gold cost from the item 2 count, records the level-up and moves the guide on.
    /// </summary>
    public void SucceedLevelup(ConfigPurchaseData purData)
    {
        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
        ConfigItemData itemData = ConfigItemDataMgr.Get(purData.GetFirstItemId());
        if(itemData!=null){
        	PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(), itemData.name, purData.GetFirstItemNum(),"充值获得");
        }
        //clear gold
        var pLv = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
        ConfigPlayerLvData lvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, pLv);
        // The cost is taken from the item 2 count read after the grant; for example, 820 after the
        // grant with a cost of 500 leaves gold at 320.
        GameData.gold=GameData.GetItemNum(2) - lvData.gold;

        PluginRequest.Instance.ConsumeItem("2", "金币", lvData.gold, "角色升级");
        GameData.SucceedLevelup(GameData.globalData.curPlayerId);//角色升级
        if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
    }

    /// <summary>
    /// Finishes the max level-up purchase: it grants the purchased items, raises the player to
    /// maximum level and notifies a result or map window if one is open.
    /// </summary>
    public static void SucceedLevelupMax(ConfigPurchaseData purData)
    {
        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
        ConfigItemData itemData = ConfigItemDataMgr.Get(purData.GetFirstItemId());
        if (itemData != null)
        {
            PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(), itemData.name, purData.GetFirstItemNum(), "充值获得");
        }
        int pId = GameData.globalData.curPlayerId;
        // The level is read before GameData.SucceedLevelupMax so the old level and the maximum can
        // both be passed on.
        var pLvlv = GameData.GetPlayerLevel(pId);
        var maxlv = ConfigPlayerLvDataMgr.GetMaxLv(pId);
        ConfigPlayerData pData = ConfigPlayerDataMgr.Get(pId);

        GameData.SucceedLevelupMax(GameData.globalData.curPlayerId);//角色升级
        // Checked in a fixed order, and only the first open window among map, level result and
        // kupao result is told.
        if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened)
        {
            SingletonWindow<MapWindow>.Instance.SucceedLevelupMax(pId, pLvlv, maxlv);
        }
        else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<LevelResultWindow>.Instance.SucceedLevelupMax(pId, pLvlv, maxlv);
        }
        else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<KupaoResultWindow>.Instance.SucceedLevelupMax(pId, pLvlv, maxlv);
        }
    }
    //--------------------------------------------------------------

    #endregion

    #region func
    //--------------------------------------------------------------
    public void Reflesh()
    {
        // Plays the slide-in, with ismoving set until secondTP's duration has passed, then runs
        // open_end_cb. RefleshUI runs right away, so the widgets fill in while the panel slides.
        StartCoroutine(DoShow(() =>
         {
             ismoving = true;
             Show(true);
         }, () =>
         {
             ismoving = false;
             if (open_end_cb != null)
             {
                 open_end_cb();
             }
         }, secondTP.duration));

        RefleshUI();

        // Hides any effect left showing from an earlier PlayEffect.
        if (effect != null)
        {
            effect.gameObject.SetActive(false);
        }
    }
    //--------------------------------------------------------------
    private void RefleshUI()
    {
        // Rebuilds every widget from the current player's level, clothes and config data; it runs
        // on open and whenever a player event arrives while the window is open.
        int pId = GameData.globalData.curPlayerId;
        int pLv = GameData.GetPlayerLevel(pId);
        // Unowned players (level 0 or less) display level-1 stats, skill and talent states, while
        // pLv keeps the real value for the button checks.
        int pTempLv = pLv <= 0 ? 1 : pLv;
        int maxlv = ConfigPlayerLvDataMgr.GetMaxLv(pId);
        int clId = GameData.GetPlayerClothes(pId);
        int maxStar = ConfigPlayerLvDataMgr.GetMaxStar(pId);
        // Speed and acceleration are shown multiplied by this constant; the sliders use the raw
        // values.
        int pModel = ConfigConstantDataMgr.GetInt("mainwindow_speed_k");
        var pData = ConfigPlayerDataMgr.Get(pId);
        var lvData = ConfigPlayerLvDataMgr.GetData(pId, pTempLv);
        var maxlvData = ConfigPlayerLvDataMgr.GetData(pId, maxlv);
        var clData = ConfigChangeClothesDataMgr.Get(pId, clId);
        // Clothes bonuses apply only to owned players; at level 0 or less every bonus is 0.
        int lifeAdd = pLv <= 0 ? 0 : clData.GetProps(ClothesProps.Props_Oil);
        int speedUp = pLv <= 0 ? 0 : clData.GetProps(ClothesProps.Props_SpeedUp);
        int maxSpeedAdd = pLv <= 0 ? 0 : clData.GetProps(ClothesProps.Props_MaxSpeed);
        int goldAdd = pLv <= 0 ? 0 : clData.GetProps(ClothesProps.Props_GoldAdd);
        int scoreAdd = pLv <= 0 ? 0 : clData.GetProps(ClothesProps.Props_ScoreAdd);
        int skillAdd = pLv <= 0 ? 0 : clData.GetProps(ClothesProps.Props_SkillAdd);
        var maxoil = ConfigPlayerLvDataMgr.GetMaxOil();
        var maxgold = ConfigPlayerLvDataMgr.GetMaxGold();
        var maxscore = ConfigPlayerLvDataMgr.GetMaxScore();
        var maxspeed = ConfigPlayerLvDataMgr.GetMaxSpeed();
        var maxmaxspeed = ConfigPlayerLvDataMgr.GetMaxMaxSpeed();

        LabName.text = pData.name;
        LabLv.text = string.Format(ConfigMultilingualDataMgr.Get(2).value, pTempLv);

        // Star children past maxStar are hidden; those below lvData.star use the first sprite and
        // the rest the second. For example, maxStar 5 with star 3 shows 3 of the first and 2 of
        // the second.
        for (int i = 0; i < star.transform.childCount; i++)
        {
            star.transform.GetChild(i).gameObject.SetActive(i < maxStar);
            star.transform.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = i >= lvData.star ? "lab-rolerating002" : "lab-rolerating001";
        }

        oilNum.text = string.Empty + (lvData.life + lifeAdd);
        goldNum.text = string.Empty + (lvData.add_gold + goldAdd);
        speedNum.text = string.Empty + (lvData.max_speed + maxSpeedAdd) * pModel;
        scoreNum.text = string.Empty + (lvData.add_point + scoreAdd);
        speedupNum.text = string.Empty + (lvData.speed + speedUp) * pModel;
        // Each slider is (value + bonus) / (table maximum + bonus); for example, life 80, bonus 10
        // and maximum 200 give 90/210, about 0.43.
        oilSli.value = (lvData.life + lifeAdd) * 1.0f / (maxoil + lifeAdd);
        goldSli.value = (lvData.add_gold + goldAdd) * 1.0f / (maxgold + goldAdd);
        speedSli.value = (lvData.max_speed + maxSpeedAdd) * 1.0f / (maxmaxspeed + maxSpeedAdd);
        scoreSli.value = (lvData.add_point + scoreAdd) * 1.0f / (maxscore + scoreAdd);
        speedupSli.value = (lvData.speed + speedUp) * 1.0f / (maxspeed + speedUp);

        ConfigSkillData sData = ConfigSkillDataMgr.GetByJob_Lv(pId, pTempLv);
        skill1.SetActive(sData != null);
        if (sData != null)
        {
            skill1.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = sData.icon;
            skill1.transform.Find("icon").gameObject.GetComponent<UIButton>().normalSprite = sData.icon;
            skill1.transform.Find("name").gameObject.GetComponent<UILabel>().text = sData.name;
            var buffData = ConfigBuffDataMgr.Get(sData.buffs == null ? 0 : sData.buffs[0]);
            // Only the duration gets skillAdd added; with no buff found the format argument is 0.
            skill1.transform.Find("dec").gameObject.GetComponent<UILabel>().text = string.Format(sData.desc.Replace("\\n", "\n"), buffData == null ? 0 : buffData.duration + skillAdd);
        }

        // Up to three talents are shown, one per slot, and slots beyond the list length are
        // hidden.
        List<ConfigTalentData> tData = ConfigTalentDataMgr.GetByJob(pId);
        talent1.gameObject.SetActive(tData.Count >= 1);
        talent2.gameObject.SetActive(tData.Count >= 2);
        talent3.gameObject.SetActive(tData.Count >= 3);
        if (tData.Count >= 1)
        {
            talent1.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = tData[0].icon;
            talent1.transform.Find("icon").gameObject.GetComponent<UIButton>().normalSprite = tData[0].icon;
            // A talent whose open_lv is above the displayed level is tinted black in every button
            // state, and white once unlocked.
            talent1.transform.Find("icon").gameObject.GetComponent<UISprite>().color = pTempLv < tData[0].open_lv ? Color.black : Color.white;
            talent1.transform.Find("icon").gameObject.GetComponent<UIButton>().defaultColor = pTempLv < tData[0].open_lv ? Color.black : Color.white;
            talent1.transform.Find("icon").gameObject.GetComponent<UIButton>().hover = pTempLv < tData[0].open_lv ? Color.black : Color.white;
            talent1.transform.Find("icon").gameObject.GetComponent<UIButton>().pressed = pTempLv < tData[0].open_lv ? Color.black : Color.white;
        }
        if (tData.Count >= 2)
        {
            talent2.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = tData[1].icon;
            talent2.transform.Find("icon").gameObject.GetComponent<UIButton>().normalSprite = tData[1].icon;
            talent2.transform.Find("icon").gameObject.GetComponent<UISprite>().color = pTempLv < tData[1].open_lv ? Color.black : Color.white;
            talent2.transform.Find("icon").gameObject.GetComponent<UIButton>().defaultColor = pTempLv < tData[1].open_lv ? Color.black : Color.white;
            talent2.transform.Find("icon").gameObject.GetComponent<UIButton>().hover = pTempLv < tData[1].open_lv ? Color.black : Color.white;
            talent2.transform.Find("icon").gameObject.GetComponent<UIButton>().pressed = pTempLv < tData[1].open_lv ? Color.black : Color.white;
        }
        if (tData.Count >= 3)
        {
            talent3.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = tData[2].icon;
            talent3.transform.Find("icon").gameObject.GetComponent<UIButton>().normalSprite = tData[2].icon;
            talent3.transform.Find("icon").gameObject.GetComponent<UISprite>().color = pTempLv < tData[2].open_lv ? Color.black : Color.white;
            talent3.transform.Find("icon").gameObject.GetComponent<UIButton>().defaultColor = pTempLv < tData[2].open_lv ? Color.black : Color.white;
            talent3.transform.Find("icon").gameObject.GetComponent<UIButton>().hover = pTempLv < tData[2].open_lv ? Color.black : Color.white;
            talent3.transform.Find("icon").gameObject.GetComponent<UIButton>().pressed = pTempLv < tData[2].open_lv ? Color.black : Color.white;
        }
        // Both level-up buttons appear only for owned players below the maximum; with a maximum of
        // 10, levels 1 to 9 show them and 0 and 10 do not.
        Btn_levelup.SetActive(pLv > 0 && pLv < maxlv);
        Btn_maxlevelup.SetActive(pLv > 0 && pLv < maxlv);
        if (pLv > 0 && pLv < maxlv)
        {
            // Gold rows show the gold cost; item rows show the held count over the needed count,
            // such as "3/5".
            Btn_levelup.transform.Find("num").gameObject.GetComponent<UILabel>().text = lvData.gold != 0 ? string.Empty + lvData.gold : string.Format("{0}/{1}", GameData.GetItemNum(lvData.need_item), lvData.need_item_num);
            Btn_levelup.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = lvData.gold != 0 ? ConfigItemDataMgr.Get(2).icon : ConfigItemDataMgr.Get(lvData.need_item).icon;
            var purId =  ConfigConstantDataMgr.GetInt("one_key_levelup");
            var purData = ConfigPurchaseDataMgr.Get(purId);
            // The max-level price comes from the "one_key_levelup" purchase, divided by 100 with
            // integer division.
            Btn_maxlevelup.transform.Find("num").gameObject.GetComponent<UILabel>().text = string.Format(ConfigMultilingualDataMgr.Get(42).value, purData.price/100);
        }
        // The caption is set even when the button is hidden, so it is correct when it next
        // appears.
        Btn_levelup.transform.Find("label").gameObject.GetComponent<UILabel>().text = lvData.gold == 0 ? ConfigMultilingualDataMgr.Get(27).value : ConfigMultilingualDataMgr.Get(25).value;

        // Both buy buttons start hidden and are shown again below only for unowned players,
        // depending on get_way.
        Btn_buy1.SetActive(false);
        Btn_buy2.SetActive(false);
        if (pLv <= 0)
        {
            switch ((ConfigPlayerData.GetWay)pData.get_way)
            {
                case ConfigPlayerData.GetWay.SignOrBuy:
                    Btn_buy1.SetActive(true);////分享按钮
                    Btn_buy1.transform.Find("label").gameObject.SetActive(false);
                    Btn_buy1.transform.Find("clabel").gameObject.SetActive(true);
                    Btn_buy1.transform.Find("clabel").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(18).value;

                    Btn_buy2.SetActive(true);
                    Btn_buy2.transform.Find("label").gameObject.SetActive(true);
                    Btn_buy2.transform.Find("clabel").gameObject.SetActive(false);
                    // For sign-or-buy and buy players the price shows cost[0]'s item icon and
                    // cost[1] as the amount, the same fields SucceedCreatePlayer deducts.
                    Btn_buy2.transform.Find("label/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(pData.cost[0]).icon;
                    Btn_buy2.transform.Find("label/num").gameObject.GetComponent<UILabel>().text = string.Empty + pData.cost[1];
					Btn_buy2.transform.Find("label").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(61).value;
                    break;
                case ConfigPlayerData.GetWay.Buy:
                    Btn_buy2.SetActive(true);
                    Btn_buy2.transform.Find("label").gameObject.SetActive(true);
                    Btn_buy2.transform.Find("clabel").gameObject.SetActive(false);
                    Btn_buy2.transform.Find("label/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(pData.cost[0]).icon;
                    Btn_buy2.transform.Find("label/num").gameObject.GetComponent<UILabel>().text = string.Empty + pData.cost[1];
					Btn_buy2.transform.Find("label").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(61).value;
                    break;
                case ConfigPlayerData.GetWay.FragmentOrBuy:
                    Btn_buy1.SetActive(true);////碎片按钮
                    Btn_buy1.transform.Find("label").gameObject.SetActive(true);
                    Btn_buy1.transform.Find("clabel").gameObject.SetActive(false);
                    Btn_buy1.transform.Find("label/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(pData.cost[0]).icon;
                    // Shows held fragments of item cost[0] against the cost[1] needed.
                    Btn_buy1.transform.Find("label/num").gameObject.GetComponent<UILabel>().text = string.Format("{0}/{1}", GameData.GetItemNum(pData.cost[0]), pData.cost[1]);
                    Btn_buy1.transform.Find("label").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(51).value;

                    Btn_buy2.SetActive(true);
                    Btn_buy2.transform.Find("label").gameObject.SetActive(false);
                    Btn_buy2.transform.Find("clabel").gameObject.SetActive(true);
                    // The paid option's price comes from the gift bag entry at cost[4], through
                    // its purchase id, divided by 100.
                    Btn_buy2.transform.Find("clabel").gameObject.GetComponent<UILabel>().text = string.Format(ConfigMultilingualDataMgr.Get(42).value, ConfigPurchaseDataMgr.Get(ConfigGiftBagUIDataMgr.Get(pData.cost[4]).purchase_id).price / 100);
                    break;
            }
            // The parent UIGrid is enabled after the buy buttons' visibility changes, so the grid
            // is active to arrange the buttons that are shown.
            Btn_buy1.transform.parent.gameObject.GetComponent<UIGrid>().enabled = true;
        }

        // Hides any tooltip left from an earlier press.
        desc.SetActive(false);
    }
    //--------------------------------------------------------------
    public void Show(bool show)
    {
        // Plays one tween from its start and disables the other, so the slide-in and slide-out
        // never run at the same time.
        if (show)
        {
            secondTP.ResetToBeginning();
            secondTP.PlayForward();
            firstTP.enabled = false;
        }
        else
        {
            firstTP.ResetToBeginning();
            firstTP.PlayForward();
            secondTP.enabled = false;
        }
    }

    //--------------------------------------------------------------
    IEnumerator DoShow(Action startCb, Action endCb, float time)
    {
        // Runs startCb, waits time seconds, then runs endCb; both open and close use it to hold
        // ismoving for one tween's length.
        if (startCb != null)
        {
            startCb();
        }
        yield return new WaitForSeconds(time);
        if (endCb != null)
        {
            endCb();
        }
    }

    //--------------------------------------------------------------
    public void PlayEffect()
    {
        // The effect prefab is loaded only on first use and placed under AnchorR at a fixed
        // offset; later calls just show it again.
        if (effect == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_lvupui_effect001", (prefab) =>
            {
                effect = Utils.Instantiate(prefab, obj.transform);
                effect.transform.localPosition = new Vector3(-900, -150, 0);
                effect.SetActive(true);
            }, false);
        }
        else
            effect.SetActive(true);
        // Locks the max level-up and buy buttons until ShowEffect runs one second later.
        isCanClick = false;
        StartCoroutine(ShowEffect());
    }

    /// <summary>
    /// After one second, clicks are allowed again and the effect is hidden if it exists.
    /// </summary>
    IEnumerator ShowEffect()
    {
        yield return new WaitForSeconds(1f);
        isCanClick = true;
        if (effect != null)
        {
            effect.SetActive(false);
        }
    }
	//--------------------------------------------------------------
    public void CloseWithCb(Action close_end_cb)
    {
        // Slides the panel out and turns the main window mask on at the start; close_end_cb runs
        // after firstTP's duration.
        StartCoroutine(DoShow(()=>
        {
            ismoving = true;
            Show(false);
            SingletonWindow<MainWindow>.Instance.player.SetMaskActive(true);
        }, () => 
        {
            ismoving = false;
            if (close_end_cb != null)
            {
                close_end_cb();
            }
        }, firstTP.duration)
		);
    }

    /// <summary>
    /// Stores the callback before Open, so it is in place when OnActive runs Reflesh.
    /// </summary>
    public void OpenWithCB(Action cb)
    {
        open_end_cb = cb;
        Open();
    }
    #endregion

    /// <summary>
    /// Called with true at the end of OnStart and false in OnDestroy, so each subscription is
    /// removed once.
    /// </summary>
    void RegisterCb(bool register)
    {
        if (register)
        {
            GameAction.playerChangeAction += PlayerChangeCb;
            GameAction.switchPlayerAction += PlayerSwitchCb;
        }
        else
        {
            GameAction.playerChangeAction -= PlayerChangeCb;
            GameAction.switchPlayerAction -= PlayerSwitchCb;
        }
    }

    /// <summary>
    /// Both handlers ignore their arguments and redraw for the current player, and only while the
    /// window is open.
    /// </summary>
    private void PlayerChangeCb(int playerId, int level)
    {
        if (IsOpened)
        {
            RefleshUI();
        }
    }

    private void PlayerSwitchCb(int playerId, bool sound)
    {
        if (IsOpened)
        {
            RefleshUI();
        }
    }
}
