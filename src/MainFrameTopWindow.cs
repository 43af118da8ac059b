/*
 * Drives the main menu's top bar, which shows stone, gold, the player name and tili, along with a
 * tili slider, a countdown and three add buttons. OnStart finds the widgets, reads the tili
 * interval and cap from constant config, and subscribes ItemChange and TiliChange to GameAction
 * events; OnDestroy removes them again. Once per second of unscaled time, OnUpdate runs HeartBeat,
 * whose AddTili grants tili for each whole elapsed interval and keeps its timestamp in
 * GameData.globalData.lastAddTiliTime. Each add button may first show a randomly chosen default
 * gift bag, then opens or switches the shop to that button's currency.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainFrameTopWindow : SingletonWindow<MainFrameTopWindow>
{
    GameObject BtnStoneAdd;
    GameObject BtnGoldAdd;
    UILabel LabGoldNum;
    UILabel LabStoneNum;
    private UILabel LabName;
    private UISprite SprTili;
    private UILabel LabTiliCountdown;
    private UISlider tilislider;
    /// <summary>
    /// Unscaled time of the last HeartBeat; OnUpdate compares against it so HeartBeat runs at most
    /// once per second.
    /// </summary>
    float lastRefleshTime;

    private UILabel LabTili;
    GameObject BtnTiliAdd;

    public MainFrameTopWindow() : base(WindowDef.LayerType.Panel4)
    {
    }

    public override string Bundle { get { return "MainFrameTopWindow"; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameAction.itemChangeAction -= ItemChange;
        GameAction.tiliChangeAction -= TiliChange;
    }

    protected override void OnStart()
    {
        base.OnStart();
        BtnStoneAdd = Find("AnchorTL/stone/BTN-Add");
        BtnGoldAdd = Find("AnchorTL/gold/BTN-Add");
        BtnTiliAdd = Find("AnchorTL/tili/BTN-Add");
        // The stone button leads to OnClickFuhuoAdd, which targets the Diamond shop tab.
        Register(BtnStoneAdd).onClick = OnClickFuhuoAdd;
        Register(BtnGoldAdd).onClick = OnClickGoldAdd;
        Register(BtnTiliAdd).onClick = OnClickTiliAdd;
        LabGoldNum = Find<UILabel>("AnchorTL/gold/num");
        LabStoneNum = Find<UILabel>("AnchorTL/stone/num");
        LabName = Find<UILabel>("AnchorTL/Name");
        LabTili = Find<UILabel>("AnchorTL/tili/num");

        
        SprTili = Find<UISprite>("AnchorTL/tili/icon");
        LabTiliCountdown = Find<UILabel>("AnchorTL/tili/Countdown");
        tilislider = Find<UISlider>("AnchorTL/tili/slider/curSlider");

        // AddTili divides elapsed seconds by this value, so it acts as the number of seconds that
        // earns one tili point.
        add_tili_per_second = ConfigConstantDataMgr.GetInt("add_tili_per_second");
        tili_max = ConfigConstantDataMgr.GetInt("tili_max");

        // A zero timestamp, or one later than the current Unix second, would give no usable
        // elapsed time, so regeneration restarts counting from now.
        if(GameData.globalData.lastAddTiliTime==0 || GameData.globalData.lastAddTiliTime > GetNowSeconds())
        {
            GameData.globalData.lastAddTiliTime = GetNowSeconds();
        }

        // Subscribed only after the widgets and constants are set, because both handlers write
        // these labels and TiliChange calls AddTili; the same handlers must be removed in
        // OnDestroy.
        GameAction.itemChangeAction += ItemChange;
        GameAction.tiliChangeAction += TiliChange;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            // Each activation redraws all values from GameData instead of relying only on the
            // change events.
            Reflesh();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Time.unscaledTime ignores Time.timeScale, so the one-second throttle keeps running even
        // when the game is slowed or paused.
        if (Time.unscaledTime-lastRefleshTime<1.0f)
        {
            return;
        }
        lastRefleshTime = Time.unscaledTime;
        HeartBeat();
    }

    void HeartBeat()
    {
        TaskWindow.CheckData();
        AddTili();
    }

    /// <summary>
    /// Both are filled in OnStart and read by AddTili; TiliChange reads tili_max from config again
    /// for the slider.
    /// </summary>
    int add_tili_per_second;
    int tili_max;
    /// <summary>
    /// Grants tili only when it is not infinite, is below tili_max, and more than one full interval
    /// has passed since lastAddTiliTime. At exactly one interval nothing is added yet. Example:
    /// with an interval of 300, lastAddTiliTime 1000 and now 1700, the 700 elapsed seconds give 2
    /// points. The result is capped, so with tili 9 and a maximum of 10 only 1 point is added.
    /// </summary>
    void AddTili()
    {
        int tili_infinite = GameData.globalData.tili_infinite;
        int tili = GameData.globalData.tili;
        int now = GetNowSeconds();
        if (tili_infinite == 0 && tili < tili_max && now > add_tili_per_second + GameData.globalData.lastAddTiliTime)
        {
            int addTili = (Mathf.Clamp(now - GameData.globalData.lastAddTiliTime, 0, int.MaxValue) / add_tili_per_second);
            if (GameData.globalData.tili + addTili > tili_max)
            {
                addTili = tili_max - GameData.globalData.tili;
            }
            // Moves the timestamp to the end of the last whole interval instead of to now, so
            // leftover seconds are kept. In the example, 1700 - 700 % 300 = 1600, so 100 seconds
            // count toward the next point. Because this happens before tili is assigned, a nested
            // AddTili reached through TiliChange sees less than one interval and adds nothing.
            GameData.globalData.lastAddTiliTime = now - Mathf.Clamp(now - GameData.globalData.lastAddTiliTime, 0, int.MaxValue) % add_tili_per_second;
            // The tili setter raises tiliChangeAction, so TiliChange shows the new value at once.
            GameData.globalData.tili += addTili;
        }

        // The countdown is visible only while tili is zero and not infinite (set in TiliChange),
        // so the text is computed only then.
        if (LabTiliCountdown.gameObject.activeSelf)
        {
            // Seconds until the next point, clamped to one interval. With an interval of 300 and
            // 100 seconds since the timestamp this gives 200, shown as "03:20" in minutes and
            // seconds.
            int cankaoSeconds = add_tili_per_second - Mathf.Clamp(now - GameData.globalData.lastAddTiliTime, 0, add_tili_per_second);
            LabTiliCountdown.text = string.Format("{0}:{1}", (cankaoSeconds/60).ToString("00"), (cankaoSeconds % 60).ToString("00"));
        }
    }

    /// <summary>
    /// Current Unix time in whole seconds; every tili timestamp uses this scale.
    /// </summary>
    public static int GetNowSeconds()
    {
        return Utils.UnixNowTicksInSecond();
    }

    /// <summary>
    /// Item id 1 updates the stone label and id 2 the gold label; every other id is ignored.
    /// </summary>
    void ItemChange(int itemId,int num)
    {
        // Skips the update whenever Wnd is null, so an event raised without a window object never
        // writes to the labels.
        if (Wnd == null)
        {
            return;
        }
        if (itemId == 1)
        {
            LabStoneNum.text = num.ToString();
        }
        else if (itemId == 2)
        {
            LabGoldNum.text = num.ToString();
        }
    }

    /// <summary>
    /// Infinite tili shows multilingual entry 37 instead of a number and fills the slider.
    /// Otherwise the slider shows tili divided by tili_max, so 5 of 10 gives 0.5.
    /// </summary>
    void TiliChange(int tili, int tili_infinite)
    {
        if (Wnd == null)
        {
            return;
        }
        if (tili_infinite == 0)
        {
            LabTili.text = string.Empty + tili;
        }
        else
        {
            LabTili.text = ConfigMultilingualDataMgr.Get(37).value;
        }
        // With zero finite tili, the number label is hidden and the countdown takes its place;
        // every other state shows the number.
        LabTiliCountdown.gameObject.SetActive(tili == 0 && tili_infinite == 0);
        LabTili.gameObject.SetActive(tili != 0 || tili_infinite != 0);
        // Multiplying by 1.0f makes the division floating point; integer division would give 0 for
        // any tili below the cap.
        tilislider.value = tili_infinite != 0 ? 1.0f : (tili*1.0f) / ConfigConstantDataMgr.GetInt("tili_max");

        // Refreshes the countdown text right away and catches up any regeneration that is already
        // due.
        AddTili();
    }


    /// <summary>
    /// Redraws every value from GameData. RefleshTili goes through TiliChange, which already calls
    /// AddTili, so the final call runs AddTili a second time.
    /// </summary>
    public void Reflesh()
    {
        RefleshGoldNum();
        RefleshResurrectionNum();
        RefleshName();
        RefleshTili();
        AddTili();
    }

    public void RefleshGoldNum()
    {
        LabGoldNum.text = GameData.gold.ToString();
    }

    public void RefleshResurrectionNum()
    {
        LabStoneNum.text = GameData.diamond.ToString();
    }

    public void RefleshName()
    {
        LabName.text = GameData.globalData.name;
    }

    public void RefleshTili()
    {
        TiliChange(GameData.globalData.tili,GameData.globalData.tili_infinite);
    }


    /// <summary>
    /// Copies the gold-scene default gift list and lets RandomSortList and GetData pick one entry,
    /// then asks GiftBagWindow.CheckOpen whether to show it. If so, the shop's Gold tab is reached
    /// only through the callback passed to GiftBagWindow.Open. Otherwise, or when gift config is
    /// invalid or empty, the shop opens on the Gold tab, or switches to it if already open. Nothing
    /// happens when no ShopWindow instance exists.
    /// </summary>
    void OnClickGoldAdd(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count > 0)
        {
            List<GiftBagWindow.GiftDefaultData> list = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count; i++)
            {
                list.Add(ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas[i]);
            }

            var curData = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(list));

            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(curData))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() => 
                {
                    if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                    }
                    else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                    }
                });
            }
            else
            {
                if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                }
                else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                }
            }
        }
        else
        {
            if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
            }
            else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
            }
        }
    }

    /// <summary>
    /// Same flow as OnClickGoldAdd, using the diamond-scene gift list and the Diamond shop tab.
    /// </summary>
    void OnClickFuhuoAdd(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count > 0)
        {
            List<GiftBagWindow.GiftDefaultData> list = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count; i++)
            {
                list.Add(ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas[i]);
            }

            var curData = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(list));

            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(curData))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() => 
                {
                    if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                    }
                    else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                    }
                });
            }
            else
            {
                if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                }
                else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                }
            }
        }
        else
        {
            if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
            }
            else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
            }
        }
    }

    /// <summary>
    /// Same flow as OnClickGoldAdd, using the tili-scene gift list and the Tili shop tab.
    /// </summary>
    void OnClickTiliAdd(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Count > 0)
        {
            List<GiftBagWindow.GiftDefaultData> list = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Count; i++)
            {
                list.Add(ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas[i]);
            }

            var curData = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(list));

            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(curData))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() => 
                {
                    if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                    }
                    else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                    }
                });
            }
            else
            {
                if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                }
                else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                }
            }
        }
        else
        {
            if (SingletonWindow<ShopWindow>.Instance != null && !SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
            }
            else if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
            }
        }
    }

    /// <summary>
    /// Runs the tili add flow from code; null is passed because the handler never reads its
    /// GameObject argument.
    /// </summary>
    public void OpenTiliWindow()
    {
        OnClickTiliAdd(null);
    }
}
