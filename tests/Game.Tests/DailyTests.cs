/*
 * Each test runs inside Fresh.Run, launches the game through Play and then fixes the server time
 * with Clock.SetGameTime, mostly at noon plus whole days. Buttons are reached by hierarchy paths
 * built from the prefixes below and clicked with Play.Click. Their state is read back as text with
 * Play.Show, or as clickable through their BoxCollider. Results are checked on GameData (items,
 * streaks, timestamps) and on WindowManager's list of opened windows, with Play.Wait letting timed
 * effects such as the wheel's spin finish. Reward, Box and Shown come from Play through the static
 * using.
 */
using System;
using UnityEngine;
using Xunit;
using static Play;

// Daily rewards and gifts: sign-in, lucky wheel, month card, gift bags, daily tasks.
public class DailyTests
{
    /// <summary>
    /// Prefix of the main window's top-left button row; a test appends a button name such as
    /// BTN-SignGift to open that feature.
    /// </summary>
    const string TL = "GUI/AnchorCenter/MainWindow/AnchorTL/btns/";
    /// <summary>
    /// Prefix of the sign-in slots: RewardListN is the slot for day N+1 of the streak, so
    /// RewardList0 is the first day.
    /// </summary>
    const string Sign = "GUI/AnchorCenter/SignGiftWindow/AnchorCenter/ItemList/";

    // Noon of a fixed local day, plus whole days: what the server's time answer would set.
    static int Day(int days)
    {
        // Day(3) is 3 × 86400 = 259200 s after Day(0) and still at noon, so going from Day(1) to
        // Day(3) skips a whole day, which breaks a streak.
        return Unix(2026, 6, 1, 12, 0) + days * 86400;
    }

    static void SetDay(int days)
    {
        Singleton<Clock>.Instance.SetGameTime(Day(days));
    }

    // A returning player (past the newbie trial, at the first level), with the server's time.
    static void Start()
    {
        Play.LaunchReturning();
        SetDay(0);
    }

    // The same, having cleared level 1 (the endless mode is open).
    static void StartPastLevelOne()
    {
        Play.LaunchPastLevelOne();
        SetDay(0);
    }

    static bool Clickable(string path)
    {
        // Clickable means the BoxCollider is enabled; a path that finds nothing, or an object
        // without a BoxCollider, throws instead of giving false.
        return Engine.FindPath(path).GetComponent<BoxCollider>().enabled;
    }

    [Fact]
    public void SignInGrantsTodaysRewardOnceMovesTheStreakAndRestartsItAfterAMissedDay()
    {
        Fresh.Run(() =>
        {
            Start();
            Play.Click(TL + "BTN-SignGift");
            // On the first day only the first slot takes a click; the second stays disabled until
            // the next day.
            Assert.True(Clickable(Sign + "RewardList0/Icon/IconBg"));
            Assert.False(Clickable(Sign + "RewardList1/Icon/IconBg"));
            int gold = GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD);
            Play.Click(Sign + "RewardList0/Icon/IconBg");
            // The first day's reward is 1000 gold, and the streak counter Login_Reward_Day reaches
            // 1.
            Assert.Equal(gold + 1000, GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD));
            Assert.Equal(1, GameData.signData.Login_Reward_Day);
            Assert.Contains("Item0/num: text=\"1000\"", Play.Show(Reward));
            Play.Click(Reward + "BtnOk");

            Play.Click(TL + "BTN-SignGift");
            // Reopened the same day, the claimed slot is disabled, and the click on it below
            // leaves the gold as it was.
            Assert.False(Clickable(Sign + "RewardList0/Icon/IconBg"));
            Play.Click(Sign + "RewardList0/Icon/IconBg");
            Assert.Equal(gold + 1000, GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD));
            Play.Click("GUI/AnchorCenter/SignGiftWindow/AnchorCenter/Bg/Btn_close");

            // Next day the second slot opens; it gives 10 diamonds and raises the streak to 2.
            SetDay(1);
            int diamonds = GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND);
            Play.Click(TL + "BTN-SignGift");
            Assert.True(Clickable(Sign + "RewardList1/Icon/IconBg"));
            Play.Click(Sign + "RewardList1/Icon/IconBg");
            Assert.Equal(diamonds + 10, GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND));
            Assert.Equal(2, GameData.signData.Login_Reward_Day);
            Play.Click(Reward + "BtnOk");

            // Day 3 skips day 2: the third slot stays shut, and the first slot's 1000 gold is
            // offered again with the streak back at 1.
            SetDay(3);
            gold = GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD);
            Play.Click(TL + "BTN-SignGift");
            Assert.False(Clickable(Sign + "RewardList2/Icon/IconBg"));
            Play.Click(Sign + "RewardList0/Icon/IconBg");
            Assert.Equal(gold + 1000, GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD));
            Assert.Equal(1, GameData.signData.Login_Reward_Day);
        });
    }

    const string Wheel = "GUI/AnchorCenter/LuckyWheelWindow/AnchorCenter/";

    // Items on the wheel's slots, counted before and after a spin.
    static int[] Held()
    {
        // Item ids the wheel's slots can grant; item 4 is the spin coupon. Keep this order equal
        // to the array in the slot loop below, which turns an item id into an index of this
        // result.
        int[] ids = { 1, 2, 3, 4, 20002 };
        return Array.ConvertAll(ids, GameData.GetItemNum);
    }

    [Fact]
    public void WheelSpinsFreeOncePerPeriodThenForACouponAndGrantsTheDrawnSlot()
    {
        Fresh.Run(() =>
        {
            Start();
            Play.Click(TL + "BTN-LuckWheel");
            // The first spin of a period is free: the GoButton's FreeLabel reads 免费 (free).
            Assert.Contains("FreeLabel: text=\"免费\"", Play.Show(Wheel + "MainUI_Big/GoButton"));
            int[] before = Held();
            Play.Click(Wheel + "MainUI_Big/GoButton");
            // Spinning records the current game time as the start of the free period.
            Assert.Equal(Day(0), GameData.wheelData.Last_Wheel_TimeStamp);
            Play.Click(Wheel + "CloseButton");
            // Close does nothing while the wheel turns, and nothing is granted until the spin
            // ends.
            Assert.Contains("LuckyWheelWindow", WindowManager.Instance.OpenedWindows());
            Assert.Equal(before, Held());
            // 12 is long enough for the spin to stop and the reward window to open.
            Play.Wait(12);
            Assert.Contains("RewardWindow", WindowManager.Instance.OpenedWindows());
            int[] after = Held();
            // A slot matches when its item rose by exactly its item_num: for a slot of item 2 × 5,
            // after[1] − before[1] must be 5. Exactly one match is required, so every slot item
            // must be among the five ids (IndexOf gives −1 otherwise) and no two slots may share
            // item and amount.
            int changed = 0;
            for (int slot = 1; slot <= 8; slot++)
            {
                ConfigLuckyWheelData data = ConfigLuckyWheelDataMgr.Get(slot);
                int i = Array.IndexOf(new[] { 1, 2, 3, 4, 20002 }, data.item_id);
                if (after[i] - before[i] == data.item_num)
                {
                    changed++;
                    Assert.Contains("Item0/num: text=\"" + data.item_num + "\"", Play.Show(Reward));
                }
            }
            Assert.Equal(1, changed);
            Play.Click(Reward + "BtnOk");

            // Within the period and without a coupon: the refusal, nothing spent or drawn.
            GameData.SetItemNum(4, 0);
            Play.Click(Wheel + "MainUI_Big/GoButton");
            Assert.Contains("lab_text: text=\"转盘券不足\"", Play.Show(Box));
            Play.Click(Box + "btn_sure2");
            Assert.False(LuckyWheelWindow.RotateState);

            GameData.SetItemNum(4, 2);
            Play.Click(Wheel + "MainUI_Big/GoButton");
            Assert.True(LuckyWheelWindow.RotateState);
            // A paid spin uses one coupon (2 to 1) and leaves Last_Wheel_TimeStamp at Day(0), so
            // paying does not restart the free period.
            Assert.Equal(1, GameData.GetItemNum(4));
            Assert.Equal(Day(0), GameData.wheelData.Last_Wheel_TimeStamp);
            Play.Wait(12);
            Assert.False(LuckyWheelWindow.RotateState);
            Assert.Contains("RewardWindow", WindowManager.Instance.OpenedWindows());
            Play.Click(Reward + "BtnOk");

            // A period later the spin is free again.
            SetDay(1);
            int coupons = GameData.GetItemNum(4);
            Play.Click(Wheel + "MainUI_Big/GoButton");
            Assert.True(LuckyWheelWindow.RotateState);
            Assert.Equal(coupons, GameData.GetItemNum(4));
            // The coupon count is unchanged, and the new period starts at Day(1).
            Assert.Equal(Day(1), GameData.wheelData.Last_Wheel_TimeStamp);
        });
    }

    const string Card = "GUI/AnchorCenter/MonthcardWindow/AnchorCenter/Panel/";

    [Fact]
    public void MonthCardGivesItsDailyRewardOnceADayAndIsNotSoldUnpaid()
    {
        Fresh.Run(() =>
        {
            Start();
            Play.Click(TL + "BTN-MonthCard");
            Play.Click(Card + "btn_buy");
            // With monthcard_flag 0 the purchase does not go through: the flag stays 0, no claim
            // button appears, and a message box opens, which btn_sure2 closes.
            Assert.Equal(0, GameData.globalData.monthcard_flag);
            Assert.False(Shown(Card + "btn_get"));
            Play.Click(Box + "btn_sure2");
            Play.Click(Card + "btn_close");

            // Marks the card as owned without a purchase, so btn_get is offered; its claim gives
            // 10 diamonds.
            GameData.globalData.monthcard_flag = 1;
            int diamonds = GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND);
            Play.Click(TL + "BTN-MonthCard");
            Play.Click(Card + "btn_get");
            Assert.Equal(diamonds + 10, GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND));
            Assert.Contains("Item0/num: text=\"10\"", Play.Show(Reward));
            Play.Click(Reward + "BtnOk");

            Play.Click(TL + "BTN-MonthCard");
            // Reopened the same day, btn_hasget replaces btn_get and no more diamonds come.
            Assert.False(Shown(Card + "btn_get"));
            Assert.True(Shown(Card + "btn_hasget"));
            Assert.Equal(diamonds + 10, GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND));
            Play.Click(Card + "btn_close");

            SetDay(1);
            Play.Click(TL + "BTN-MonthCard");
            Play.Click(Card + "btn_get");
            // The next day's claim gives 10 more, 20 in all.
            Assert.Equal(diamonds + 20, GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND));
        });
    }

    /// <summary>
    /// Rows GiftItem1 to GiftItem3 show GameData.GetTask(0) to GetTask(2): the row number is the
    /// task index plus one.
    /// </summary>
    const string Tasks = "GUI/AnchorCenter/TaskWindow/AnchorCenter/ItemList/";

    // What a finished run reports to the daily tasks (LevelResultWindow/KupaoResultWindow.SaveTaskInfo),
    // enough for every quest of the table.
    static void BigRun()
    {
        GameData.RefleshInfiniteScore(100000);
        GameData.RefleshTaskScore(100000);
        GameData.RefleshPerfectstartTimes(10);
        GameData.RefleshOvertakeTimes(10);
        GameData.RefleshQteTimes(10);
        GameData.RefleshRunXHasNotKnock(0, 10000);
        GameData.PickUpItem(new System.Collections.Generic.List<ItemData> { new ItemData(21013, 100), new ItemData(21001, 100) });
    }

    [Fact]
    public void DailyTasksAreDrawnCountedClaimedOnceAndLeadToTheirScreen()
    {
        Fresh.Run(() =>
        {
            StartPastLevelOne();
            Play.Click(TL + "BTN-Task");
            Assert.Equal(3, GameData.GetTaskNum());
            // Opening the window draws three quests, each open (open == 1) and each of a different
            // type, since HashSet.Add returns false on a repeated type; every row starts at 0 of
            // its quest's GetMax().
            var types = new System.Collections.Generic.HashSet<int>();
            for (int i = 0; i < 3; i++)
            {
                ConfigDailyQuestData quest = ConfigDailyQuestDataMgr.Get(GameData.GetTask(i).id);
                Assert.Equal(1, quest.open);
                Assert.True(types.Add(quest.type));
                Assert.Contains("GiftItem" + (i + 1) + "/Slider/num: text=\"0/" + quest.GetMax() + "\"", Play.Show(Tasks));
            }
            Play.Click("GUI/AnchorCenter/TaskWindow/AnchorCenter/Bg/Btn_close");

            BigRun();
            Play.Click(TL + "BTN-Task");
            // After the big run the first task is full (num == max) and its button shows
            // multilingual entry 31; claiming adds reward_num of reward_baseid, opens the reward
            // window and turns the label to entry 33.
            TaskItemData first = GameData.GetTask(0);
            ConfigDailyQuestData done = ConfigDailyQuestDataMgr.Get(first.id);
            Assert.Equal(first.max, first.num);
            Assert.Contains("GiftItem1/btn/desc: text=\"" + ConfigMultilingualDataMgr.Get(31).value + "\"", Play.Show(Tasks));
            int held = GameData.GetItemNum(done.reward_baseid);
            Play.Click(Tasks + "GiftItem1/btn");
            Assert.Equal(held + done.reward_num, GameData.GetItemNum(done.reward_baseid));
            Assert.Contains("RewardWindow", WindowManager.Instance.OpenedWindows());
            Assert.Contains("GiftItem1/btn/desc: text=\"" + ConfigMultilingualDataMgr.Get(33).value + "\"", Play.Show(Tasks));
            Play.Click(Reward + "BtnOk");
            // Once claimed the button is disabled, and another click grants nothing.
            Assert.False(Clickable(Tasks + "GiftItem1/btn"));
            Play.Click(Tasks + "GiftItem1/btn");
            Assert.Equal(held + done.reward_num, GameData.GetItemNum(done.reward_baseid));
            Play.Click("GUI/AnchorCenter/TaskWindow/AnchorCenter/Bg/Btn_close");

            // The next day past the refresh hour: three new open quests; an unfinished one's button
            // goes to the screen that advances it.
            SetDay(1);
            Play.Click(TL + "BTN-Task");
            Assert.Equal(0, GameData.GetTask(0).num);
            // which_ui indexes the array below: 1 is MapWindow, 2 KupaoShopWindow, 3
            // LevelupWindow. With which_ui 2 the click must close TaskWindow and open
            // KupaoShopWindow.
            int ui = ConfigDailyQuestDataMgr.Get(GameData.GetTask(0).id).which_ui;
            Play.Click(Tasks + "GiftItem1/btn");
            Assert.DoesNotContain("TaskWindow", WindowManager.Instance.OpenedWindows());
            Assert.Contains(new[] { "", "MapWindow", "KupaoShopWindow", "LevelupWindow" }[ui], WindowManager.Instance.OpenedWindows());
        });
    }

    [Fact]
    public void DailyTasksRenewOnlyOncePastTheRefreshHour()
    {
        Fresh.Run(() =>
        {
            Start();
            Play.Click(TL + "BTN-Task");
            Play.Click("GUI/AnchorCenter/TaskWindow/AnchorCenter/Bg/Btn_close");
            // The first opening drew the quests and recorded the time of the draw here.
            int stamp = GameData.taskData.Reflesh_Task_TimeStamp;
            // 23:00 the same day, then 04:00 the next day (the hour is 5): the same quests.
            foreach (int later in new[] { 11 * 3600, 16 * 3600 })
            {
                // Day(0) is noon, so +11 h is 23:00 and +16 h is 04:00 the next day; neither is
                // past the hour, so the stamp must not move.
                Singleton<Clock>.Instance.SetGameTime(Day(0) + later);
                Play.Click(TL + "BTN-Task");
                Assert.Equal(stamp, GameData.taskData.Reflesh_Task_TimeStamp);
                Play.Click("GUI/AnchorCenter/TaskWindow/AnchorCenter/Bg/Btn_close");
            }
            // +17 h + 60 s is 05:01 the next day, one minute past the refresh hour: the quests
            // renew and the stamp becomes this exact time.
            Singleton<Clock>.Instance.SetGameTime(Day(0) + 17 * 3600 + 60);
            Play.Click(TL + "BTN-Task");
            Assert.Equal(Day(0) + 17 * 3600 + 60, GameData.taskData.Reflesh_Task_TimeStamp);
            Assert.Equal(3, GameData.GetTaskNum());
        });
    }

    const string Bag = "GUI/AnchorCenter/GiftBagWindow/AnchorCenter/Panel/";
    /// <summary>
    /// The stamina "+" on the top bar; the tests show it opens ShopWindow, with a gift bag in front
    /// of it when one is due.
    /// </summary>
    const string TiliAdd = "GUI/AnchorCenter/MainFrameTopWindow/AnchorTL/tili/BTN-Add";

    // Every pop-up entry drawn valid, as the server's sdk_config "A99" makes it.
    static void AllGiftsValid()
    {
        ConfigGiftDefaultDataMgr.all_probability = 99;
        ConfigGiftDefaultDataMgr.ClassifyDefaultGiftBagData();
    }

    // The pop-up after a failed level, as LevelResultWindow.ShowPassOrFail picks it.
    static GiftBagWindow.GiftDefaultData LevelFailGift()
    {
        // Null when no level-result entry applies, as before any dungeon star is set in the pop-up
        // test.
        var list = new System.Collections.Generic.List<GiftBagWindow.GiftDefaultData>(ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas);
        return ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(list));
    }

    [Fact]
    public void FreeGiftBagIsGrantedByItsButtonAndAPaidOneEndsUnpaid()
    {
        Fresh.Run(() =>
        {
            // Level 1 cleared; a replay of it is lost: the result offers the free bag.
            StartPastLevelOne();
            AllGiftsValid();
            Play.PlayStage("001");
            Play.Wait(16);
            // After stage 001 has run for a while the player loses 1000 HP; the revive dialog
            // comes up, and its exit ends the run as lost.
            Player.Instance.playerInfo.AddHp(-1000);
            Play.Wait(11);
            Play.Click("GUI/AnchorCenter/HUDWindow/Panel_Center/ReviveDialog/btn_exit");
            // Up to 40 steps of 0.25, 10 in all, until the gift bag opens, closing any reward
            // window that shows up meanwhile.
            for (int i = 0; i < 40 && !SingletonWindow<GiftBagWindow>.Instance.IsOpened; i++)
            {
                if (SingletonWindow<RewardWindow>.Instance.IsOpened)
                {
                    Play.Click(Reward + "BtnOk");
                }
                Play.Wait(0.25f);
            }
            Assert.Contains("lab_title: text=\"新手礼包\"", Play.Show(Bag));
            int gold = GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD);
            int diamonds = GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND);
            Play.Click(Bag + "BtnOk");
            // Its button grants without payment: player 10002 reaches level 1, with 5000 more gold
            // and 20 more diamonds, and the bag closes.
            Assert.Equal(1, GameData.GetPlayerLevel(10002));
            Assert.Equal(gold + 5000, GameData.GetItemNum(KupaoDefine.ITEM_ID_GOLD));
            Assert.Equal(diamonds + 20, GameData.GetItemNum(KupaoDefine.ITEM_ID_DIAMOND));
            Assert.DoesNotContain("GiftBagWindow", WindowManager.Instance.OpenedWindows());
            Play.Click("GUI/AnchorCenter/LevelResultWindow/AnchorBottom/btn_back");
            Play.Wait(4);

            // The stamina "+" first offers the unlimited-stamina bag; paying is refused.
            Play.Click(TiliAdd);
            Assert.Contains("lab_title: text=\"无限体力礼包\"", Play.Show(Bag));
            Play.Click(Bag + "BtnOk");
            // Paying fails with 支付失败 (payment failed): no unlimited stamina, no item 11 and no
            // purchase record for 40060801.
            Assert.Contains("lab_text: text=\"支付失败\"", Play.Show(Box));
            Play.Click(Box + "btn_sure2");
            Assert.Equal(0, GameData.globalData.tili_infinite);
            Assert.Equal(0, GameData.GetItemNum(11));
            Assert.Null(GameData.GetPurchaseDataById(40060801));
            Play.Click(Bag + "btn_close");
            Assert.Contains("ShopWindow", WindowManager.Instance.OpenedWindows());
        });
    }

    [Fact]
    public void GiftBagPopUpsFollowFrequencyQuotaDungeonAndOwnership()
    {
        Fresh.Run(() =>
        {
            Start();
            AllGiftsValid();
            GiftBagWindow bag = SingletonWindow<GiftBagWindow>.Instance;
            // Without a dungeon star no level-fail entry applies; one star on dungeon 1001001
            // makes one apply.
            Assert.Null(LevelFailGift());
            GameData.SetDungeonStar(1001001, 1, 0, 0);
            GiftBagWindow.GiftDefaultData help = LevelFailGift();
            Assert.NotNull(help);
            // Player 10002 at level 1 counts as owned, so CheckOpen refuses; level 0 lets the bag
            // through again.
            GameData.SetPlayerLevel(10002, 1);
            Assert.False(bag.CheckOpen(help));
            GameData.SetPlayerLevel(10002, 0);

            // Once per launch: shown (its button pulsing every 5 s) and closed, not again.
            bag.CheckOpen(help);
            bag.Open(null);
            // 6 is past the 5 s pulse, so it fires once before the close.
            Play.Wait(6);
            Play.Click(Bag + "btn_close");
            Assert.False(bag.CheckOpen(help));

            // Once a day, and never to an owner of unlimited stamina.
            Play.Click(TiliAdd);
            Play.Click(Bag + "btn_close");
            Play.Click("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/btn_close");
            // The first "+" of the day shows the bag before the shop; the second on the same day
            // goes straight to the shop.
            Play.Click(TiliAdd);
            Assert.DoesNotContain("GiftBagWindow", WindowManager.Instance.OpenedWindows());
            Play.Click("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/btn_close");
            SetDay(1);
            // A new day would offer the bag again, but tili_infinite 1 blocks it; clearing the
            // flag on the same day brings it back, so a blocked offer uses up no daily quota.
            GameData.globalData.tili_infinite = 1;
            Play.Click(TiliAdd);
            Assert.DoesNotContain("GiftBagWindow", WindowManager.Instance.OpenedWindows());
            Play.Click("GUI/AnchorCenter/ShopWindow/AnchorCenter/BG/btn_close");
            GameData.globalData.tili_infinite = 0;
            Play.Click(TiliAdd);
            Assert.Contains("GiftBagWindow", WindowManager.Instance.OpenedWindows());
        });
    }
}
