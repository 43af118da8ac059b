/*
 * Shows the daily sign-in rewards as a grid of items and lets the player claim the current day's
 * reward. OnStart clones one SignItem per ConfigLoginRewardDataMgr row. Each activation reruns
 * InitData, which has every item read RealLoginRewardDay back from the window singleton to choose
 * its mask, clickability and highlight effect. That getter derives the claimable index from the
 * last claim day and timestamp in GameData.signData; clicking the claimable item writes both back,
 * closes the window and opens the reward window. Open and CanOpenSignWindow gate the window on
 * dungeon progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignGiftWindow : SingletonWindow<SignGiftWindow>
{
    /// <summary>
    /// Day labels, indexed by zero-based item id through GetDayName.
    /// </summary>
    public string[] day_str = new string[] { "第一天", "第二天", "第三天", "第四天", "第五天", "第六天", "第七天" };
    /// <summary>
    /// Set from the config row count in OnStart; InitData walks the same count over mRewardList.
    /// </summary>
    private int days = 0; //签到的天数
    /// <summary>
    /// Grid layout of four columns: x = startX + intervalX * (i % 4) and y = startY - intervalY *
    /// (i / 4), so item 5 lands at (-79, -162).
    /// </summary>
    private float startX = -224;
    private float startY = 10;
    private float intervalX = 145;
    private float intervalY = 172;
    private int startIndex = 0;
    private int diff_day = 0;//与上次签到相差天数
    /// <summary>
    /// Backing field for RealLoginRewardDay; the getter overwrites it on every read, so a value
    /// from the setter lasts only until the next get.
    /// </summary>
    private int real_login_reward_day = 0; //每日日期起始值（第一次签到为0，之后根据断签状态重新计算）
    private bool isFirstBreak = false;//是否处于第一天断签状态
    private GameObject RewardList;
    private GameObject RewardItemPrefab;
    private UILabel lb_reward;
    private UILabel lb_title;

    //玩家对象
    private GameObject obj_player;
    private UILabel lb_tips;

    /// <summary>
    /// One SignItem per config row in id order; InitData indexes it by position.
    /// </summary>
    List<SignItem> mRewardList = new List<SignItem>();

    /// <summary>
    /// Wraps one cloned grid item; id is its zero-based day index, and config and day-flag lookups
    /// mostly use id + 1.
    /// </summary>
    public class SignItem
    {
        const string selectedEffectName = "ui_qiandaoxingxing_effect01";

        GameObject m_go;
        UISprite icon;
        UISprite iconBg;
        UILabel lb_num;
        UILabel lb_day;
        GameObject mask;
        GameObject m_effect;
        /// <summary>
        /// Static, so all items share one effect handle: each load overwrites it, and DestoryEffect
        /// removes only the one last stored.
        /// </summary>
        static GameObject selectedEffectGo;
        int id;

        public SignItem(GameObject go, int index)
        {
            m_go = go;
            id = index;
            icon = m_go.transform.Find("Icon").GetComponent<UISprite>();
            lb_num = m_go.transform.Find("num").GetComponent<UILabel>();
            lb_day = m_go.transform.Find("day").GetComponent<UILabel>();
            mask = m_go.transform.Find("mask").gameObject;
            iconBg = m_go.transform.Find("Icon/IconBg").GetComponent<UISprite>();
            // Clicks land on the icon background, whose UIButton and BoxCollider are switched by
            // updateReceivedState.
            UIEventListener.Get(iconBg.gameObject).onClick = _onClickReward;
        }

        public void init()
        {
            ConfigLoginRewardData cpd = ConfigLoginRewardDataMgr.Get(id + 1);
            if (cpd != null)
            {
                // PLAYER rewards show new_id with an "x" count when Buy_Player_Flag is 1, or when
                // this day is already flagged and Login_Interrupt is set; every other case shows
                // item_id and item_num. Each lookup tries the item table first and then the player
                // table, and keeps the previous sprite if neither has the id.
                if (GameData.signData.Buy_Player_Flag == 1 && cpd.type == (int)ConfigLoginRewardDataMgr.PriceType.PLAYER)
                {
                    ConfigItemData itemcid = ConfigItemDataMgr.Get(cpd.new_id);
                    if (itemcid != null)
                    {
                        icon.spriteName = itemcid.icon;
                    }
                    else
                    {
                        ConfigPlayerData cplyd = ConfigPlayerDataMgr.Get(cpd.new_id);
                        if (cplyd != null)
                        {
                            icon.spriteName = cplyd.icon;
                        }

                    }
                    lb_num.text = string.Format("x{0}", cpd.new_num);

                }
                else if (cpd.type == (int)ConfigLoginRewardDataMgr.PriceType.PLAYER && GameData.signData.GetDayRewardFlag(id + 1) == 1 && GameData.signData.Login_Interrupt == 1)
                {
                    ConfigItemData itemcid = ConfigItemDataMgr.Get(cpd.new_id);
                    if (itemcid != null)
                    {
                        icon.spriteName = itemcid.icon;
                    }
                    else
                    {
                        ConfigPlayerData cplyd = ConfigPlayerDataMgr.Get(cpd.new_id);
                        if (cplyd != null)
                        {
                            icon.spriteName = cplyd.icon;
                        }

                    }
                    lb_num.text = string.Format("x{0}", cpd.new_num);
                }
                else
                {
                    ConfigItemData itemcid = ConfigItemDataMgr.Get(cpd.item_id);
                    if (itemcid != null)
                    {
                        icon.spriteName = itemcid.icon;
                    }
                    else
                    {
                        ConfigPlayerData cplyd = ConfigPlayerDataMgr.Get(cpd.item_id);
                        if (cplyd != null)
                        {
                            icon.spriteName = cplyd.icon;
                        }

                    }
                    lb_num.text = string.Format("{0}", cpd.item_num);
                }


                //人物出现时不显示玩家对象
                if (cpd.type == (int)ConfigLoginRewardDataMgr.PriceType.PLAYER && GameData.GetPlayerLevel(cpd.item_id) > 0)
                {
                    //出现相应人物则不显示人物信息
                    SingletonWindow<SignGiftWindow>.Instance.ShowObjPlayer(false);
                }

            }
            // Label and state come from the window singleton, so the window must exist before init
            // runs.
            lb_day.text = SingletonWindow<SignGiftWindow>.Instance.GetDayName(id);
            int rlrd = SingletonWindow<SignGiftWindow>.Instance.RealLoginRewardDay;
            // Clamped because claiming item 6 leaves Login_Reward_Day at 7, one past the last id.
            if (rlrd > 7)
                rlrd = 7;

            // Earlier days are masked and unclickable, but item 6 is excluded here and handled by
            // the full-week case. With rlrd 3 on a new day, items 0 to 2 are masked, item 3 is
            // clickable with the effect, and items 4 to 6 reach the final else.
            if (id < rlrd && id != 6)
            {
                mask.SetActive(true);
                updateReceivedState(false);
            }
            else if (id == rlrd && GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0)
            {
                mask.SetActive(false);
                updateReceivedState(true);
                if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0 && id == rlrd)
                {
                    // The effect is placed at x = 220 inside the item, and its handle is stored in
                    // the shared static.
                    Singleton<AssetMgr>.Instance.LoadEffect(selectedEffectName, (GameObject prefab) =>
                    {
                        selectedEffectGo = Utils.Instantiate(prefab, m_go.transform);
                        selectedEffectGo.transform.localPosition = new Vector3(220, 0, 0);
                    });
                }
            }
            else if (id == rlrd && GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) == 0)
            {
                // When today's claim is already stamped, the current index is masked and left
                // unclickable.
                mask.SetActive(true);
                updateReceivedState(false);
            }
            else if (id == 6 && rlrd == 7 && GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0 &&
                     GameData.signData.GetDayRewardFlag(id) == 1)
            {
                //此为7天签到满时最后一天签到
                mask.SetActive(false);
                // A full week, a new day and day flag 6 set make item 6 clickable again with the
                // highlight.
                updateReceivedState(true);
                Singleton<AssetMgr>.Instance.LoadEffect(selectedEffectName, (GameObject prefab) =>
                    {
                        selectedEffectGo = Utils.Instantiate(prefab, m_go.transform);
                        selectedEffectGo.transform.localPosition = new Vector3(220, 0, 0);
                    });
            }
            else
            {
                // Days not reached yet stay unmasked but cannot be clicked.
                mask.SetActive(false);
                updateReceivedState(false);
            }
        }

        public void updateReceivedState(bool isShow)
        {
            // true enables both the button and its collider so the icon takes clicks; false
            // disables both.
            iconBg.GetComponent<UIButton>().enabled = isShow;
            iconBg.GetComponent<BoxCollider>().enabled = isShow;
            if (isShow)
            {
                // Resets the button's color state so a re-enabled icon starts from its normal
                // look.
                iconBg.GetComponent<UIButton>().state = UIButtonColor.State.Normal;

            }
        }

        public void SetSelectedEffect(bool show)
        {
            // Acts on the shared effect, whichever item created it.
            if (selectedEffectGo != null)
                selectedEffectGo.SetActive(show);
        }

        public static void DestoryEffect()
        {
            if (selectedEffectGo != null)
                GameObject.Destroy(selectedEffectGo);
        }

        void _onClickReward(GameObject go)
        {
            Logger.Debug("OnClickReward");
            SoundManager.PlayBtnClickSnd();
            ConfigMultilingualData cmd = ConfigMultilingualDataMgr.Get(18);
            SetSelectedEffect(false);
            // Claiming item 1 on a first login sets Login_First_Flag; RealLoginRewardDay later
            // reads this flag to mark a broken streak.
            if (id == 1 && Framework.Instance.FirstLogin())
            {
                GameData.signData.Login_First_Flag = 1;
            }
            // Stores the claimed day one-based and stamps the current clock seconds;
            // RealLoginRewardDay reads both values on the next open.
            GameData.signData.Login_Reward_Day = id + 1; //领取了第几天
            GameData.signData.Login_Reward_TimeStamp = (int)Clock.Instance.seconds;
            updateReceivedState(true); //更新领取状态

            // Close also destroys the shared effect before the SIGN reward window opens.
            SingletonWindow<SignGiftWindow>.Instance.Close();

            SingletonWindow<RewardWindow>.Instance.Open((int)ConfigLoginRewardDataMgr.RewardType.SIGN, null, string.Empty);

            GameData.signData.SetDayRewardFlag(id + 1, 1);

        }

        public void DestoryItem()
        {
            if (m_go != null)
            {
                GameObject.Destroy(m_go);
            }
        }

    }

    /// <summary>
    /// Hosted on the Panel2 window layer.
    /// </summary>
    public SignGiftWindow()
        : base (WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get { return "SignGiftWindow"; }
    }

    public override void Open()
    {

        ConfigConstantData cpd = ConfigConstantDataMgr.Get("signgift_open_limit");
        int maxCorrectId = 0; int maxErrorId = 0;
        GameData.GetDungeonMinMax(ref maxErrorId, ref maxCorrectId);

        // signgift_open_limit is parsed as a dungeon id, and int.Parse throws if it is not an
        // integer. The window opens only when maxCorrectId from GetDungeonMinMax is above that id:
        // a limit of 10 needs 11 or more. Otherwise tip 10027 names that dungeon and base.Open is
        // never reached.
        if (int.Parse(cpd.value) >= maxCorrectId)
        {
            ConfigTipsData ctip = ConfigTipsDataMgr.Get(10027);
            MessageBox.Open(ctip.caption, string.Format(ctip.content, ConfigDungeonDataMgr.Get(int.Parse(cpd.value)).name));
            return;
        }
        SoundManager.PlayAudio("sys_winfly");
        base.Open();
    }


    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Logger.Debug("OnActive");
            // Rerun on every activation, so the item states follow the current day and the latest
            // claim.
            InitData();
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        RewardItemPrefab = Find("AnchorCenter/GiftItem");
        RewardList = Find("AnchorCenter/ItemList");
        lb_reward = Find("AnchorCenter/Btn_get/Label").GetComponent<UILabel>();
        lb_title = Find("AnchorCenter/Bg/tip").GetComponent<UILabel>();

        //玩家对象
        obj_player = Find("AnchorCenter/Bg/player");
        lb_tips = this.Find<UILabel>("AnchorCenter/Bg/player/Label");

        days = ConfigLoginRewardDataMgr.Count; //签到天数

        for (int i = 0; i < days; ++i)
        {

            // Clones are parented under ItemList and positioned with the four-column grid formula
            // above.
            GameObject go = Utils.Instantiate(RewardItemPrefab, RewardList.transform);
            go.name = string.Format("RewardList{0}", i);
            go.transform.localPosition = new Vector3(startX + intervalX * (i % 4), startY - intervalY * (i / 4), 0);
            SignItem sld = new SignItem(go, i);
            mRewardList.Add(sld);
        }
        // The template is hidden only after cloning, so each clone keeps the template's active
        // state while only the clones show.
        RewardItemPrefab.SetActive(false);

        Register("AnchorCenter/Bg/Btn_close").onClick = OnClickClose;
    }

    private void InitData()
    {
        int i = 0;
        for (i = 0; i < days; ++i)
        {
            mRewardList[i].init();
        }


        //当日签到标题显示 
        ConfigMultilingualData cmdStr = ConfigMultilingualDataMgr.Get(54);
        lb_title.text = cmdStr.value;

        //当前日期未领取
        if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0)
        {
            ConfigMultilingualData cmd = ConfigMultilingualDataMgr.Get(17);
            // Message 17 appears when the last claim stamp is from an earlier day, and message 18
            // when it is from today.
            lb_reward.text = cmd.value;
        }
        //已领取
        else
        {
            ConfigMultilingualData cmd = ConfigMultilingualDataMgr.Get(18);
            lb_reward.text = cmd.value;
        }
    }

    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("OnClickClose");
        Close();
    }
    public string GetDayName(int day)
    {
        // Zero-based: item id 0 gets the first entry.
        return day_str[day];
    }

    public override void Close()
    {
        base.Close();
        // Runs after the base close and removes the shared highlight effect.
        SignItem.DestoryEffect();
    }

    public void ShowObjPlayer(bool isShow)
    {
        // Only false has an effect, replacing the tip text with message 62; true leaves the label
        // unchanged.
        if (!isShow)
        {
            lb_tips.text = ConfigMultilingualDataMgr.Get(62).value;
        }
    }

    /// <summary>
    /// Reading this property has side effects: it overwrites the backing field and can set
    /// Login_Interrupt.
    /// </summary>
    public int RealLoginRewardDay
    {
        get
        {
            if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0)
            {
                // Claimed yesterday: the one-based last claim becomes the next zero-based index,
                // so a claim of day 3 yields index 3. A gap of two or more days restarts at 0.
                // Claimed today: Login_Reward_Day - 1, the index just claimed.
                if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) == 1)
                {
                    //根据记录领取Id
                    real_login_reward_day = GameData.signData.Login_Reward_Day;
                }
                else
                {//当日领取第一天时，是否断过签
                    if (GameData.signData.Login_First_Flag == 1)
                    {
                        // Marked only when Login_First_Flag was set by claiming item 1 on a first
                        // login.
                        GameData.signData.Login_Interrupt = 1; //设置已经断签
                    }
                    real_login_reward_day = 0;
                }
            }
            else
            {
                //根据设置Id
                real_login_reward_day = GameData.signData.Login_Reward_Day - 1;
            }
            return real_login_reward_day;
        }
        set
        {
            real_login_reward_day = value;
        }
    }

    //是否可打开签到窗口
    public bool CanOpenSignWindow()
    {
        bool isOpen = true;
        ConfigConstantData cpd = ConfigConstantDataMgr.Get("signgift_open_limit");
        int maxCorrectId = 0; int maxErrorId = 0;
        GameData.GetDungeonMinMax(ref maxErrorId, ref maxCorrectId);
        // Same dungeon gate as Open, without the message: a limit of 10 with maxCorrectId 10
        // returns false.
        if (int.Parse(cpd.value) >= maxCorrectId)
        {
            isOpen = false;
        }
        return isOpen;
    }

}
