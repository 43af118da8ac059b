/*
 * Shows a singleton panel with one row per strengthenable prop of the current player, where the
 * player spends a required item to raise that prop's strengthen level. On activation the window
 * plays its slide tween, builds the rows with Init and holds ismoving for the tween time before
 * running an optional open callback. Closing plays the other tween, waits, then closes and
 * destroys the rows through RemoveAll. Each nested StrengthenItem reads config and GameData to
 * draw its level pips and to show either a buy or a lock button. A successful buy saves the new
 * level, refreshes the row and starts PlayEffect, which blocks further buys through isCanClick for
 * two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrengthenWindow : SingletonWindow<StrengthenWindow>
{
    /// <summary>
    /// Set by OpenWithCB and invoked when the opening wait ends; since it is never cleared, later
    /// opens call it again.
    /// </summary>
    private Action open_end_cb;
    /// <summary>
    /// True while an open or close wait from DoShow is running; OnClickClose ignores clicks while
    /// it is set.
    /// </summary>
    private bool ismoving;
    public StrengthenWindow() : base(WindowDef.LayerType.Panel1) { }

    private GameObject m_ItemPrefab;
    private GameObject m_ItemList;

    private GameObject m_panel;


    /// <summary>
    /// Row index of the last buy click, set in StrengthenItem.OnClickBuy; RewardForPurchase uses it
    /// to index m_strengthenItemList.
    /// </summary>
    public int CurStrengthenId
    {
        get { return curStrengthenId; }
        set { curStrengthenId = value; }
    }
    private int curStrengthenId;

    public override string Bundle
    {
        get
        {
            return "StrengthenWindow";
        }
    }

    public override void Open()
    {
        base.Open();
    }


    GameObject effect;
    TweenPosition firstTP;
    TweenPosition secondTP;
    /// <summary>
    /// The container needs at least two TweenPosition components: the first becomes firstTP and the
    /// second secondTP, so their order on the GameObject matters.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        m_ItemPrefab = Find("AnchorRight/BG/item");
        m_ItemList = Find("AnchorRight/BG");

        firstTP = m_ItemList.GetComponents<TweenPosition>()[0];
        secondTP = m_ItemList.GetComponents<TweenPosition>()[1];

        Register("AnchorRight/BG/btn_close").onClick = OnClickClose;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            SoundManager.PlayAudio("sys_winpop");
            Show(false);
            Init();
            // The start callback marks the window as moving; the end callback clears the flag
            // after secondTP.duration seconds and then runs open_end_cb.
            StartCoroutine(DoShow(() =>
            {
                ismoving = true;
                Show(false);
            }, () =>
            {
                ismoving = false;
                if (open_end_cb != null)
                    open_end_cb();
            }, secondTP.duration));
        }
    }

    /// <summary>
    /// Rows are added in order, so index i here matches each row's m_index and CurStrengthenId.
    /// </summary>
    List<StrengthenItem> m_strengthenItemList = new List<StrengthenItem>();

    /// <summary>
    /// Row i is placed at y = startPositionY - interval * i, e.g. row 2 sits at 130 - 210 = -80.
    /// </summary>
    float startPositionY = 130f;
    float interval = 105;
    /// <summary>
    /// Appends rows without clearing old ones, so the existing rows must be removed first, as
    /// RefreshAll and the close path do.
    /// </summary>
    private void Init()
    {
        // Resets the click lock and hides the effect in case the window was closed while an effect
        // was still playing.
        isCanClick = true;
        if (effect != null)
        {
            effect.SetActive(false);
        }

        int count = ConfigStrengthenDataMgr.GetStrengthenDataCount(GameData.globalData.curPlayerId);
        for (int i = 0; i < count; i++)
        {
            // Each row gets the config for the i-th id in StrengthenPropIdList at the player's
            // current strengthen level for that prop.
            ConfigStrengthenData std = ConfigStrengthenDataMgr.GetStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], GameData.GetPropStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i], GameData.globalData.curPlayerId), GameData.globalData.curPlayerId);
            GameObject item = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
            item.transform.localPosition = new Vector3(0, startPositionY - interval * i, 0);
            m_strengthenItemList.Add(new StrengthenItem(item, std, i));
            item.name = string.Format("StrengthenItem{0}", i + 1);
            // Activated explicitly because the template is hidden after the first build, so clones
            // made in later builds start inactive.
            item.SetActive(true);
        }

        m_ItemPrefab.SetActive(false);
    }

    /// <summary>
    /// Runs startCb at once, waits the given seconds, then runs endCb; null callbacks are skipped.
    /// </summary>
    IEnumerator DoShow(Action startCb, Action endCb, float time)
    {
        if (startCb != null)
            startCb();

        yield return new WaitForSeconds(time);
        if (endCb != null)
            endCb();
    }

    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        // 防止未打开时关闭导致隐藏操作BUG

        if (ismoving)
            return;
        // Only after the close tween's wait does the window close and destroy its rows.
        CloseWithCb(() =>
        {
            Close();
            RemoveAll();
        });
    }

    /// <summary>
    /// Plays secondTP through Show(true), turns on the main window player's mask, and after
    /// firstTP.duration runs close_end_cb.
    /// </summary>
    public void CloseWithCb(Action close_end_cb)
    {
        StartCoroutine(DoShow(() =>
        {
            ismoving = true;
            Show(true);
            SingletonWindow<MainWindow>.Instance.player.SetMaskActive(true);
        }, () =>
               {
                   ismoving = false;
                   if (close_end_cb != null)
                       close_end_cb();
               }, firstTP.duration));
    }

    public override void Close()
    {
        base.Close();
        // The main window player's ShowSubWindow coroutine is started on MainWindow; when it
        // finishes it resets the Strength button scale to one and hides the mask that CloseWithCb
        // turned on.
        SingletonWindow<MainWindow>.Instance.StartCoroutine(SingletonWindow<MainWindow>.Instance.player.ShowSubWindow(false, null, () =>
        {
            SingletonWindow<MainWindow>.Instance.player.SetPlayerBtnSize(MainWindow_Player.Btn.Strength, Vector3.one);
            SingletonWindow<MainWindow>.Instance.player.SetMaskActive(false);
        }));
    }
    /// <summary>
    /// Closes without the tween and the main-window restore, destroying the rows at once.
    /// </summary>
    public void _Close()
    {
        base.Close();
        RemoveAll();
    }

    IEnumerator ShowSubWindow()
    {
        yield return new WaitForSeconds(0.5f);
        Close();
        RemoveAll();
    }

    /// <summary>
    /// Destroys every row's GameObject, together with its pip clones, which are its children;
    /// assets are unloaded only when there were rows to remove.
    /// </summary>
    public void RemoveAll()
    {
        if (m_strengthenItemList.Count > 0)
        {
            for (int i = 0; i < m_strengthenItemList.Count; i++)
            {
                m_strengthenItemList[i].Destroy();
            }
            m_strengthenItemList.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// One row of the list; m_std holds the config of its prop at the current strengthen level and
    /// is advanced after each upgrade.
    /// </summary>
    private class StrengthenItem
    {
        public GameObject m_panel;
        private ConfigStrengthenData m_std;
        private UISprite icon;
        private UILabel lb_price;    // 强化价格
        private UILabel lb_tips;    // 强化不足时 显示 
        private UISprite sp_gold;   //  金币/钻石 图标
        private UILabel lb_name;    // 英雄名称
        private GameObject btn_buy;
        private GameObject btn_lock;
        private int m_index;
        private GameObject m_Prefab;

        private GameObject sp_white;    // 亮进度条
        private GameObject sp_gray; // 灰进度条
        private UILabel lb_num; // 现有数量

        private float startX = 1f;

        /// <summary>
        /// Holds only the white pips; the gray copies stay active at the same spots, so a hidden
        /// white pip leaves its gray one showing.
        /// </summary>
        List<GameObject> spLists = new List<GameObject>();

        public StrengthenItem(GameObject panel, ConfigStrengthenData std, int index)
        {
            m_panel = panel;
            m_std = std;
            m_index = index;
            spLists.Clear();
            Init();
            Refresh();
        }

        private void Init()
        {
            icon = Utils.Find<UISprite>(m_panel, "icon");
            sp_white = Utils.Find(m_panel, "sp_white");
            sp_gray = Utils.Find(m_panel, "sp_gray");
            btn_buy = Utils.Find(m_panel, "btn_upgrade");
            btn_lock = Utils.Find(m_panel, "btn_lock");
            lb_price = Utils.Find<UILabel>(m_panel, "btn_upgrade/lb_price");
            sp_gold = Utils.Find<UISprite>(m_panel, "btn_upgrade/gold");
            lb_tips = Utils.Find<UILabel>(m_panel, "btn_lock/lb_tips");
            lb_name = Utils.Find<UILabel>(m_panel, "lb_name");
            lb_num = Utils.Find<UILabel>(m_panel, "num");

            // One pip per possible upgrade: config levels for the item minus one, e.g. 6 levels
            // give 5 pips at x = -162, -137, -112, -87, -62.
            int spCount = ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id, GameData.globalData.curPlayerId).Count - 1;
            for (int i = 0; i < spCount; i++)
            {
                GameObject sp_w = Utils.Instantiate(sp_white, m_panel.transform);
                GameObject sp_g = Utils.Instantiate(sp_gray, m_panel.transform);
                sp_w.transform.localPosition = new Vector3(-162 + 25 * i, -17, 0);
                sp_w.name = string.Format("sp_white_{0}", i + 1);
                sp_w.SetActive(true);
                sp_g.transform.localPosition = new Vector3(-162 + 25 * i, -17, 0);
                sp_g.name = string.Format("sp_gray_{0}", i + 1);
                sp_g.SetActive(true);

                spLists.Add(sp_w);
            }

            // The templates are hidden once cloned, so only the numbered copies are visible.
            sp_white.SetActive(false);
            sp_gray.SetActive(false);

            UIEventListener.Get(btn_buy).onClick = OnClickBuy;

        }

        public void Refresh()
        {
            ConfigItemData item = ConfigItemDataMgr.Get(m_std.item_id);
            icon.spriteName = item.icon;
            ConfigMultilingualData cmdts = ConfigMultilingualDataMgr.Get(28);
            lb_name.text = string.Format(cmdts.value, item.name);
            // 强化材料的数目
            ConfigItemData prop = ConfigItemDataMgr.Get(m_std.item_id);
            lb_num.text = string.Format("现有{0}", GameData.GetItemNum(m_std.GetNeedItemId()));
            // Config for the next level; when none exists the row is locked, otherwise the price
            // shows m_std's cost for the step to that level.
            ConfigStrengthenData strengthen = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id, GameData.globalData.curPlayerId) + 1, GameData.globalData.curPlayerId);
            if (strengthen != null)
            {
                lb_price.text = string.Format("{0}", m_std.GetNeedItemNum());
                sp_gold.spriteName = string.Format(ConfigItemDataMgr.Get(m_std.GetNeedItemId()).icon);
                btn_lock.SetActive(false);
                btn_buy.SetActive(true);
            }
            else
            {
                btn_lock.SetActive(true);
                btn_buy.SetActive(false);
            }

            // The current level's config carries the unlock rule; these checks can only lock the
            // row, never unlock it.
            ConfigStrengthenData strengthen1 = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id, GameData.globalData.curPlayerId), GameData.globalData.curPlayerId);
            if (strengthen1.open_type == 0)// 0为角色 1为关卡
            {
                if (GameData.playerCount > 0)
                {
                    int id = GameData.GetHighestLvByPlayers();
                    // The comparison is <=, so the highest player level must be strictly above
                    // open_lv; with open_lv 10 a highest level of 10 still locks the row.
                    if (id <= strengthen1.open_lv)
                    {
                        lb_tips.text = string.Format(ConfigMultilingualDataMgr.Get(16).value, strengthen1.open_lv);
                        btn_lock.SetActive(true);
                        btn_buy.SetActive(false);
                    }
                }
            }
            else if (strengthen1.open_type == 1)
            {
                int minId = 0;
                int maxId = 0;
                GameData.GetDungeonMinMax(ref minId, ref maxId);
                // For a dungeon rule the highest dungeon id must exceed open_lv, and the tip shows
                // that dungeon's name.
                if (maxId <= strengthen1.open_lv)
                {
                    lb_tips.text = string.Format(ConfigMultilingualDataMgr.Get(17).value, ConfigDungeonDataMgr.Get(strengthen1.open_lv).name);
                    btn_lock.SetActive(true);
                    btn_buy.SetActive(false);
                }
            }

            int curPropStrengthenLv = GameData.GetPropStrengthenLv(m_std.item_id, GameData.globalData.curPlayerId);            // 当前已强化次数
            Logger.Debug("curPropStrengthenLv = " + curPropStrengthenLv);
            // Lights one pip per level already gained: with 5 pips and level 2, pips 0 and 1 are
            // on and 2 to 4 are off.
            if (curPropStrengthenLv == 0)
            {
                for (int i = 0; i < spLists.Count; i++)
                {
                    spLists[i].SetActive(false);
                }
            }
            else if (curPropStrengthenLv != ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id, GameData.globalData.curPlayerId).Count - 1)
            {
                for (int i = curPropStrengthenLv; i < spLists.Count; i++)
                {
                    spLists[i].SetActive(false);
                    Logger.Debug("{0}关闭" + spLists[i].name);
                }
                for (int i = 0; i < curPropStrengthenLv; i++)
                {
                    spLists[i].SetActive(true);
                    Logger.Debug("{0}打开" + spLists[i].name);
                }
            }
            else
            {
                // At the top level every pip is lit and the lock replaces the buy button,
                // overwriting any tip set by the unlock checks.
                for (int i = 0; i < curPropStrengthenLv; i++)
                {
                    spLists[i].SetActive(true);
                }
                btn_lock.SetActive(true);
                btn_buy.SetActive(false);
                lb_tips.text = "已满级";
            }


        }


        public void Destroy()
        {
            Utils.SafeDestroy(ref m_panel);
        }

        /// <summary>
        /// Ignored while the success effect plays; BuyFirst calls this with a null sender, so the
        /// argument is not used.
        /// </summary>
        public void OnClickBuy(GameObject go)
        {
            if (!SingletonWindow<StrengthenWindow>.Instance.isCanClick)
                return;
            SoundManager.PlayBtnClickSnd();
            SingletonWindow<StrengthenWindow>.Instance.CurStrengthenId = m_index;
            int itemId = m_std.GetNeedItemId();
            int needNum = m_std.GetNeedItemNum();
            // The player-level check runs first and shows tip 10035 on failure; tip 10034 shows
            // when the needed item count is short.
            if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= 1)
            {
                if (GameData.GetItemNum(itemId) >= needNum)
                {
                    StrengthenSuc();
                }
                else
                {
                    ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10034);
                    // The config text stores line breaks as a literal backslash-n, which is turned
                    // into a real newline here.
                    MessageBox.Open(tipsData.caption, tipsData.content.Replace(@"\n", "\n"), MessageBox.Mode.Ok, null, null, null);
                }
            }
            else
            {

                ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10035);
                MessageBox.Open(tipsData.caption, tipsData.content.Replace(@"\n", "\n"), MessageBox.Mode.Ok, null, null, null);
            }
        }

        /// <summary>
        /// Reports the item use, deducts the cost and saves the level plus one before Refresh, so
        /// Refresh reads the new level; m_std then moves to the next level's config.
        /// </summary>
        public void StrengthenSuc()
        {
            SoundManager.PlayAudio("sys_success");
            ConfigItemData item = ConfigItemDataMgr.Get(m_std.item_id);
            PluginRequest.Instance.ConsumeItem(m_std.GetNeedItemId().ToString(), ConfigItemDataMgr.Get(m_std.GetNeedItemId()).name, m_std.GetNeedItemNum(), item.name + "_" + "技能强化");
            GameData.SetItemNum(m_std.GetNeedItemId(), GameData.GetItemNum(m_std.GetNeedItemId()) - m_std.GetNeedItemNum());
            GameData.SetPropStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id, GameData.globalData.curPlayerId) + 1, GameData.globalData.curPlayerId);
            int curPropStrengthenLv = GameData.GetPropStrengthenLv(m_std.item_id, GameData.globalData.curPlayerId);
            m_std = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, m_std.lv + 1, GameData.globalData.curPlayerId);
            Refresh();

            SingletonWindow<StrengthenWindow>.Instance.PlayEffect();
        }
    }

    /// <summary>
    /// 强化购买成功
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        // Opens RewardWindow and applies the same upgrade, including the item deduction, to the
        // row last clicked; rows must still exist.
        SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);
        m_strengthenItemList[curStrengthenId].StrengthenSuc();
    }

    /// <summary>
    /// 强化列表里的第一个英雄购买
    /// </summary>
    public void BuyFirst()
    {
        // Needs at least one row, or indexing throws.
        m_strengthenItemList[0].OnClickBuy(null);
    }

    public bool isCanClick = true;
    /// <summary>
    /// Loads the effect asynchronously only once, parents it to the window once loaded if the
    /// window instance still exists, and reuses it afterwards; buys are blocked until ShowEffect
    /// ends.
    /// </summary>
    public void PlayEffect()
    {
        if (effect == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_qianghuacg_effect001", delegate (GameObject prefab)
            {
                if (SingletonWindow<StrengthenWindow>.Instance != null)
                {
                    effect = Utils.Instantiate(prefab, SingletonWindow<StrengthenWindow>.Instance.m_wnd.transform);
                    effect.SetActive(true);
                }
            }, false);
        }
        else
        {
            effect.SetActive(true);
        }
        isCanClick = false;
        StartCoroutine(ShowEffect());
    }

    /// <summary>
    /// After two seconds re-enables buying and hides the effect if it has loaded.
    /// </summary>
    IEnumerator ShowEffect()
    {
        yield return new WaitForSeconds(2f);
        isCanClick = true;
        if (effect != null)
        {
            effect.SetActive(false);
        }
    }

    public void DelayClickStrengthen()
    {
        StartCoroutine(ClickStrengthen());
    }

    IEnumerator ClickStrengthen()
    {
        yield return new WaitForSeconds(1.6f);
    }

    public void Show(bool show)
    {
        // False:panel位置复原 播放firstTP
        // True:panel x > 0  播放secondTP 是可用的

        if (show)
        {
            // Each call restarts the chosen tween from its start and disables the other one so the
            // two do not both move the panel.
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

    private static Action mv;
    private Vector3 startPos = new Vector3(331f, -37f, 0f);
    private Vector3 endPos = new Vector3(-331f, -37f, 0f);
    /// <summary>
    /// Rebuilds every row from current data, e.g. after levels or item counts change outside this
    /// window.
    /// </summary>
    public void RefreshAll()
    {
        Logger.Debug("RefreshAll");
        RemoveAll();
        Init();
    }

    public void OpenWithCB(Action cb)
    {
        // Stored before Open so it is already set when the opening wait ends.
        open_end_cb = cb;
        Open();
    }
}
