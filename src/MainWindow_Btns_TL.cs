/*
 * Wires the top-left row of main-window buttons to their handlers and keeps a small "tanhao" child
 * object on each button in step with game data. The constructor looks up each button by path and
 * registers a click handler. Every handler first plays the click sound and calls
 * GameAction.CallMainMenuSubWindowBtnClickAction, then opens its window or sends a request.
 * Reflesh is the public refresh entry: it recomputes each "tanhao" object from GameData, then
 * updates or hides the gift button. It must run after the data it reads has changed; the GM panel
 * calls it after editing the month-card fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainWindow_Btns_TL : DialogBase
{
    private GameObject BtnShop;
    private GameObject BtnMonthCard;
    private GameObject BtnGift;
    private GameObject BTNSign;
    private GameObject BTNTask;
    private GameObject BTNWheel;
    private GameObject BTNRank;
    private GameObject BtnMoreGame;

    private GameObject TanhouSign;
    private GameObject TanhouTask;
    private GameObject TanhouWheel;
    private GameObject TanhouRank;

    /// <summary>
    /// Paths are relative to the object passed to the base. The sign, task, wheel and rank "tanhao"
    /// objects are cached here, while the shop, gift, month-card and more-game ones are looked up
    /// again on every refresh.
    /// </summary>
    public MainWindow_Btns_TL(GameObject go)
        : base(go)
    {
        BtnShop = Find("BTN-Shop");
        BtnMonthCard = Find("BTN-MonthCard");
        BtnGift = Find("BTN-Gift");
        BTNWheel = Find("BTN-LuckWheel");
        BTNSign = Find("BTN-SignGift");
        BTNTask = Find("BTN-Task");
        BTNRank = Find("BTN-Rank");
        BtnMoreGame = Find("BTN-MoreGame");

        Register(BtnShop).onClick = OnClickLevelStart;
        Register(BtnMonthCard).onClick = OnClickMonthCard;
        Register(BtnGift).onClick = OnClickGift;
        Register(BTNSign).onClick = OnClickSign;
        Register(BTNTask).onClick = OnClickTask;
        Register(BTNWheel).onClick = OnClickWheel;
        Register(BTNRank).onClick = OnClickRank;
        Register(BtnMoreGame).onClick = OnClickMoreGame;

        TanhouSign = Find("BTN-SignGift/tanhao");
        TanhouTask = Find("BTN-Task/tanhao");
        TanhouWheel = Find("BTN-LuckWheel/tanhao");
        TanhouRank = Find("BTN-Rank/tanhao");
    }

    private void OnClickMoreGame(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();
    }

    /**礼包**/
    private void OnClickGift(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        // An empty main-window gift list means there is nothing left to offer, so a message box is
        // shown instead of the gift window.
        if (ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts().Count <= 0)
        {
            MessageBox.Open("提示", "礼包已购买", MessageBox.Mode.Ok, null);
        }
        else
        {
            SingletonWindow<GiftBagMainWindow>.Instance.Open();
        }

    }

    /**日卡**/
    private void OnClickMonthCard(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        SingletonWindow<MonthcardWindow>.Instance.Open();
    }

    /**商店**/
    private void OnClickLevelStart(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        Logger.Debug("OnClickLevelStart");
        // When default purchase gifts are configured, one of them may be shown before the gold
        // shop; with none, the gold purchase window opens directly.
        if (ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count > 0)
        {
            Logger.Debug("ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count ======" + ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count);
            // The configured entries are copied into a new list, which is passed through
            // RandomSortList and GetData to choose the gift data for this click.
            List<GiftBagWindow.GiftDefaultData> list = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count; i++)
            {
                list.Add(ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(list));
            // If the gift window's CheckOpen accepts that data, the gift window opens with a
            // callback that opens the gold purchase window. Otherwise the gold purchase window
            // opens at once.
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() =>
                {
                    SingletonWindow<PurchaseWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                });
            }
            else
            {
                SingletonWindow<PurchaseWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
            }
        }
        else
        {
            SingletonWindow<PurchaseWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
        }
    }

    /**排行榜**/
    private void OnClickRank(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        // Both start at 0 because ref arguments must be assigned before the call; GetDungeonMinMax
        // then fills them.
        int min = 0;
        int max = 0;
        GameData.GetDungeonMinMax(ref min, ref max);
        int playLvL = ConfigConstantDataMgr.GetInt("wujing_can_play_level");
        // The rank stays locked until max goes past the "wujing_can_play_level" constant. For
        // example, with that constant at 10, a max of 10 still shows tip 10027, formatted with the
        // name of dungeon 10, and returns without any request.
        if (max <= playLvL)
        {
            var data = ConfigTipsDataMgr.Get(10027);
            MessageBox.Open(data.caption, string.Format(data.content, ConfigDungeonDataMgr.Get(playLvL).name), MessageBox.Mode.OkCancelMiddle, null);
            return;
        }
        // A positive stored high score is submitted with SendScoreReq. Otherwise only the rank
        // list is requested with SendGetRankReq.
        if (GameData.resultData.LastKuapoHighScore > 0)
        {
            SendAgent.SendScoreReq(GameData.resultData.LastKuapoHighScore);
        }
        else
        {
            SendAgent.SendGetRankReq();
        }
    }

    /**幸运转盘**/
    private void OnClickWheel(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        SingletonWindow<LuckyWheelWindow>.Instance.Open();
    }

    /**任务**/
    private void OnClickTask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        SingletonWindow<TaskWindow>.Instance.Open();
    }

    /**签到**/
    private void OnClickSign(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        // The sign window opens only once the clock reports it is synchronized. Before that, the
        // click only sends a time sync request.
        if (Singleton<Clock>.Instance.IsTimeSynchronized())
        {
            SingletonWindow<SignGiftWindow>.Instance.Open();
        }
        else
        {
            SendAgent.SendSyncTimeReq();
        }
    }

    public void Reflesh()
    {
        RefleshTaoHao();
        RefreshGiftIcon();
    }

    /// <summary>
    /// Shop, gift and more-game objects are always switched off here. The month-card one shows when
    /// monthcard_flag is 1 and DiffDay of the last reward timestamp is above 0. Sign, task, wheel
    /// and rank follow GameData's CanGet checks.
    /// </summary>
    private void RefleshTaoHao()
    {
        bool shopFlag = false;
        bool giftFlag = false;
        bool monthFlag = GameData.globalData.monthcard_flag == 1 && GameMgr.DiffDay(GameData.globalData.monthcard_reward_timestamp) > 0;
        bool moreGameFlag = false;
        bool signFlag = GameData.CanGetSignReward();
        bool taskFlag = GameData.CanGetTaskReward();
        bool wheelFlag = GameData.CanGetWheelFree();
        bool rankFlag = GameData.CanGetRankReward();

        // Each of these four buttons must have a direct child named "tanhao", since the child's
        // gameObject is used straight after Find.
        BtnShop.transform.Find("tanhao").gameObject.SetActive(shopFlag);
        BtnGift.transform.Find("tanhao").gameObject.SetActive(giftFlag);
        BtnMonthCard.transform.Find("tanhao").gameObject.SetActive(monthFlag);
        BtnMoreGame.transform.Find("tanhao").gameObject.SetActive(moreGameFlag);

        TanhouSign.SetActive(signFlag);
        TanhouTask.SetActive(taskFlag);
        TanhouWheel.SetActive(wheelFlag);
        TanhouRank.SetActive(rankFlag);
    }

    /// <summary>
    /// The first entry of the main-window gift list picks the gift button's sprite. The same name
    /// is copied to UIButton.normalSprite so the button keeps it in its normal state. With no
    /// entries the button is deactivated, and this method never activates it again.
    /// </summary>
    private void RefreshGiftIcon()
    {
        if (ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts().Count > 0)
        {
            BtnGift.GetComponent<UISprite>().spriteName = ConfigGiftBagUIDataMgr.Get(ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGifts()[0]).ico;
            BtnGift.GetComponent<UIButton>().normalSprite = BtnGift.GetComponent<UISprite>().spriteName;
        }
        else
        {
            BtnGift.SetActive(false);
        }
    }
}
