/*
 * Launches the game inside the test harness and checks startup, state switching, windows, saved
 * data and the rules read from the shipped config tables. Each fact wraps its body in Fresh.Run
 * and then either launches the game through Play or resets the engine and loads only the config.
 * The tests read the scene through path strings, using Text and Shown, and drive it with
 * Play.Click, Play.Wait and changes to the game clock. Play.NoErrors after waits makes any error
 * logged during those frames fail the test. ShippedPurchases reads the purchase JSON itself, so
 * the manager's lists are compared against the raw file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static Play;

// The start, the player data and the config rules the jobs rest on.
public class StartTests
{
    /// <summary>
    /// Prefix of the top bar's paths; gold/num, stone/num, tili/num, tili/Countdown and Name are
    /// appended to it.
    /// </summary>
    const string Top = "GUI/AnchorCenter/MainFrameTopWindow/AnchorTL/";

    /// <summary>
    /// Written by the stamina listener in AddItemRefusesAnOverdrawAndStaminaClampsAtZero; it is set
    /// to -1 before subscribing, so reading 0 afterwards shows the listener really fired with 0.
    /// </summary>
    static int s_tiliSeen;

    // Ids of the shipped purchase rows of one tab and shop, in file order.
    static int[] ShippedPurchases(int type, int shop)
    {
        // The file is read from the test output folder under assets/config, so it must be copied
        // there with the build.
        string file = Path.Combine(AppContext.BaseDirectory, "assets", "config", "ConfigPurchaseData.json");
        // Filters on the numeric type and shop_type fields and keeps file order, which matters
        // because Assert.Equal on sequences compares them element by element in order.
        return JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray()
            .Where(row => row.GetProperty("type").GetInt32() == type && row.GetProperty("shop_type").GetInt32() == shop)
            .Select(row => row.GetProperty("id").GetInt32()).ToArray();
    }

    [Fact]
    public void ReturningPlayerGoesThroughTheLoadingScreenToTheMainMenu()
    {
        Fresh.Run(() =>
        {
            Engine.Reset();
            // Seeds the saved guide record with Play.GuideDone before Launch; the test treats this
            // as what makes the run a returning player's.
            PlayerPrefs.SetString("Player_GuideDataFlag", "{\"m_guide_id\":" + Play.GuideDone + "}");
            PlayerPrefs.Save();
            Play.Launch();
            // After a single frame the loading screen is up and the main menu is not open yet.
            Engine.Frame();
            Assert.True(Shown("GUI/LoadingWindow"));
            Assert.DoesNotContain("MainWindow", WindowManager.Instance.OpenedWindows());

            // Two seconds of play is enough for loading to finish and the main scene to open.
            Play.Wait(2);
            Play.NoErrors();
            Assert.False(Shown("GUI/LoadingWindow"));
            Assert.Equal("main", Singleton<SceneMgr>.Instance.CurrentSceneName);
            Assert.Contains("MainWindow", WindowManager.Instance.OpenedWindows());
            // 1000 gold, 10 stone and 30 stamina are the starter values that
            // FirstLaunchGrantsTheStarterPackAndASecondLaunchKeepsTheSave also checks in GameData.
            Assert.Equal("1000", Text(Top + "gold/num"));
            Assert.Equal("10", Text(Top + "stone/num"));
            Assert.Equal("30", Text(Top + "tili/num"));
            Assert.Equal(ConfigMultilingualDataMgr.Get(1).value, Text(Top + "Name"));
            Assert.Equal(ConfigPlayerDataMgr.Get(10001).name, Text("GUI/AnchorCenter/MainWindow/AnchorR/info/name"));
            Assert.Equal("Lv1", Text("GUI/AnchorCenter/MainWindow/AnchorR/info/name/LV"));
            // The current player's city model must be both active and fully loaded, not just
            // created.
            Assert.True(MainWindow.Instance.player.GetCurCityPlayer().gameObject.activeInHierarchy);
            Assert.True(MainWindow.Instance.player.LoadDone);
        });
    }

    // Game-state switching and the login state.
    [Fact]
    public void ChangeStateReleasesTheOldWindowsAndLoginEntersTheMainState()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // The reference is taken before the switch; Unity's overloaded == makes a destroyed
            // object equal null, so the later check proves the window's object was destroyed.
            GameObject menu = SingletonWindow<MainWindow>.Instance.Wnd;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Login");
            Play.Wait(1);
            Play.NoErrors();
            Assert.True(menu == null);
            Assert.Equal("login", Singleton<SceneMgr>.Instance.CurrentSceneName);
            // The roles root is absent in the login scene and comes back once login reaches the
            // main scene.
            Assert.DoesNotContain(Engine.Roots, r => r.name == "roles");
            // A list comparison, so LoginWindow must be the only open window.
            Assert.Equal(new List<string> { "LoginWindow" }, WindowManager.Instance.OpenedWindows());

            Play.Click("GUI/AnchorCenter/LoginWindow/AnchorBottom/BTN-Login");
            Play.Wait(2);
            Play.NoErrors();
            Assert.Equal("main", Singleton<SceneMgr>.Instance.CurrentSceneName);
            Assert.Contains(Engine.Roots, r => r.name == "roles");
            Assert.Contains("MainWindow", WindowManager.Instance.OpenedWindows());
            Assert.DoesNotContain("LoginWindow", WindowManager.Instance.OpenedWindows());
        });
    }

    // A released window's coroutines stop (the level-up panel's close slides the main
    // window's info block back over ~2.8 s).
    [Fact]
    public void ChangeStateStopsTheReleasedWindowsCoroutines()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Opens the level-up panel and closes it; 1.1 s after the close the panel is shut but
            // the main window's slide-back is still running. The state change then releases that
            // window, and the 4 s wait covers the rest of the slide, so a coroutine touching the
            // released window would log an error for NoErrors.
            Play.Click("GUI/AnchorCenter/MainWindow/AnchorL/player/down/BTN-Levelup");
            Play.Wait(3);
            Play.Click("GUI/AnchorCenter/LevelupWindow/AnchorR/content/Bg/Btn_return");
            Play.Wait(1.1f);
            Assert.False(SingletonWindow<LevelupWindow>.Instance.IsOpened);
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Login");
            Play.Wait(4);
            Play.NoErrors();
        });
    }

    // The top bar's stamina regeneration.
    [Fact]
    public void TopBarRegainsStaminaPerPeriodUpToTheMaxWithTheCountdownAtZero()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Dropping stamina to zero hides the number and shows the countdown instead.
            GameData.globalData.tili = 0;
            Play.Wait(1.1f);
            Assert.False(Shown(Top + "tili/num"));
            Assert.True(Shown(Top + "tili/Countdown"));
            // Allows 04:xx or 05:xx: a 300 s period read about a second after the countdown starts
            // can still show 05:00 or already 04:59.
            Assert.Matches("^0[45]:[0-5][0-9]$", Text(Top + "tili/Countdown"));

            // Moves the clock by 601 s, two full periods plus one second, so stamina goes from 0
            // to 2 and the countdown is hidden again.
            Singleton<Clock>.Instance.SetGameTime((int)Singleton<Clock>.Instance.seconds + 2 * 300 + 1);
            Play.Wait(1.1f);
            Assert.Equal(2, GameData.globalData.tili);
            Assert.Equal("2", Text(Top + "tili/num"));
            Assert.False(Shown(Top + "tili/Countdown"));

            // 30000 s, a hundred periods, is far past the 28 more needed, so the value must stop
            // at the maximum of 30.
            Singleton<Clock>.Instance.SetGameTime((int)Singleton<Clock>.Instance.seconds + 100 * 300);
            Play.Wait(1.1f);
            Assert.Equal(30, GameData.globalData.tili);
            Play.NoErrors();
        });
    }

    // The message box runs the handler of the button clicked.
    [Fact]
    public void MessageBoxButtonsRunTheirHandlers()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            int gold = GameData.gold;
            int diamond = GameData.diamond;

            // Box and Reward come from the static import of Play. In Ok mode the cancel button is
            // hidden and btn_sure2 is the only button.
            MessageBox.Open("title", "text", MessageBox.Mode.Ok, args => GameData.AddItem(KupaoDefine.ITEM_ID_GOLD, 1));
            Play.Wait(0.1f);
            Assert.False(Shown(Box + "btn_cancel"));
            Play.Click(Box + "btn_sure2");
            Assert.Equal(gold + 1, GameData.gold);
            Assert.False(SingletonWindow<MessageBox>.Instance.IsOpened);

            // Arguments after the mode are the OK handler, a null, and the cancel handler.
            MessageBox.Open("title", "text", MessageBox.Mode.OkCancel, args => GameData.AddItem(KupaoDefine.ITEM_ID_GOLD, 1), null, () => GameData.AddItem(KupaoDefine.ITEM_ID_DIAMOND, 1));
            Play.Wait(0.1f);
            Assert.Equal(ConfigMultilingualDataMgr.Get(20).value, Text(Box + "btn_cancel/Label"));
            Play.Click(Box + "btn_cancel");
            // Cancel runs only the cancel handler: gold stays at the first step's +1 and diamonds
            // gain 1.
            Assert.Equal(gold + 1, GameData.gold);
            Assert.Equal(diamond + 1, GameData.diamond);

            MessageBox.Open("title", "text", MessageBox.Mode.OkCancel, args => GameData.AddItem(KupaoDefine.ITEM_ID_GOLD, 1), null, () => GameData.AddItem(KupaoDefine.ITEM_ID_DIAMOND, 1));
            Play.Wait(0.1f);
            Assert.Equal(ConfigMultilingualDataMgr.Get(19).value, Text(Box + "btn_sure/Label"));
            // Sure runs the OK handler only, so gold reaches +2 and diamonds stay at +1.
            Play.Click(Box + "btn_sure");
            Assert.Equal(gold + 2, GameData.gold);
            Assert.Equal(diamond + 1, GameData.diamond);
        });
    }

    // The reward window grants what it shows.
    [Fact]
    public void RewardWindowGrantsTheItemsItShows()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            int gold = GameData.gold;
            // The purchase row must be set before Open, because the PURCHASE reward type takes its
            // items from CurPurchaseData; this row grants 10000 gold.
            ConfigPurchaseDataMgr.CurPurchaseData = ConfigPurchaseDataMgr.Get(40060105);
            SingletonWindow<RewardWindow>.Instance.Open((int)ConfigLoginRewardDataMgr.RewardType.PURCHASE, null, string.Empty);
            Play.Wait(0.1f);
            // The grant happens on Open, not on OK: clicking BtnOk afterwards leaves gold at
            // +10000.
            Assert.Equal(gold + 10000, GameData.gold);
            Assert.Equal("10000", Text(Reward + "Item0/num"));
            Assert.Equal((gold + 10000).ToString(), Text(Top + "gold/num"));
            Play.Click(Reward + "BtnOk");
            Assert.False(SingletonWindow<RewardWindow>.Instance.IsOpened);
            Assert.Equal(gold + 10000, GameData.gold);
        });
    }

    // Quit saves the data, then the framework goes.
    [Fact]
    public void QuitSavesTheDataBeforeTheFrameworkGoes()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            GameData.gold = 4321;
            // OnApplicationQuit is a non-public instance method, so it is called by reflection on
            // GameMgr.Instance.
            typeof(GameMgr).GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameMgr.Instance, null);
            string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
            // The item data is stored as a JSON string inside the saved JSON, hence the escaped
            // quotes; the 4321 set just before must appear as an id 2 entry.
            Assert.Contains("{\\\"id\\\":2,\\\"num\\\":4321}", saved);
            // The Framework root is gone only after the next frame.
            Engine.Frame();
            Assert.DoesNotContain(Engine.Roots, r => r.name == "Framework");
        });
    }

    // The first launch's starter pack, kept by a second launch with what was saved since.
    [Fact]
    public void FirstLaunchGrantsTheStarterPackAndASecondLaunchKeepsTheSave()
    {
        // Both runs share this data folder, so the second launch reads what the first one saved.
        string folder = Fresh.NewDataFolder();
        Fresh.Run(() =>
        {
            Play.Launch();
            Play.Wait(1);
            Assert.Equal(1000, GameData.gold);
            Assert.Equal(10, GameData.diamond);
            Assert.Equal(30, GameData.globalData.tili);
            Assert.Equal(10001, GameData.globalData.curPlayerId);
            Assert.Equal(1, GameData.GetPlayerLevel(10001));
            Assert.Equal(1, GameData.GetPlayerClothes(10001));
            Assert.Equal(ConfigMultilingualDataMgr.Get(1).value, GameData.globalData.name);

            // 1000 starting gold plus 234 gives the 1234 expected after relaunch.
            GameData.AddItem(KupaoDefine.ITEM_ID_GOLD, 234);
            GameData.SetPlayerLevel(10002, 3);
            GameData.SetDungeonStar(1001001, 1, 0, 1);
            GameData.signData.Login_Reward_Day = 3;
            GameData.signData.SetDayRewardFlag(2, 1);
            // Saved as task id 5 with max 50, then set to 20, and read back as (5, 20, 50); 50 is
            // also quest 5's GetMax in the config test.
            GameData.AddTask(5, 0, 50, 0);
            GameData.SetTaskNum(5, 20);
            // Quitting writes the save before the first run ends.
            GameHost.Quit();
            Play.NoErrors();
        }, folder);
        Fresh.Run(() =>
        {
            Play.Launch();
            Play.Wait(1);
            Play.NoErrors();
            Assert.Equal(1234, GameData.gold);
            Assert.Equal(10, GameData.diamond);
            Assert.Equal(1, GameData.GetPlayerLevel(10001));
            Assert.Equal(3, GameData.GetPlayerLevel(10002));
            DungeonSubData stars = GameData.GetDungeonData(1001001);
            Assert.Equal((1, 0, 1), (stars.dung_st1, stars.dung_st2, stars.dung_st3));
            Assert.Equal(3, GameData.signData.Login_Reward_Day);
            Assert.Equal(1, GameData.signData.GetDayRewardFlag(2));
            Assert.Equal((5, 20, 50), (GameData.GetTask(0).id, GameData.GetTask(0).num, GameData.GetTask(0).max));
        }, folder);
    }

    // AddItem refuses an overdraw; stamina clamps at 0 and tells its listeners.
    [Fact]
    public void AddItemRefusesAnOverdrawAndStaminaClampsAtZero()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Taking 1001 from 1000 is refused and gold stays 1000; taking exactly 1000 is allowed
            // and reaches 0.
            GameData.AddItem(KupaoDefine.ITEM_ID_GOLD, -1001);
            Assert.Equal(1000, GameData.gold);
            GameData.AddItem(KupaoDefine.ITEM_ID_GOLD, -1000);
            Assert.Equal(0, GameData.gold);

            GameData.globalData.tili = 2;
            s_tiliSeen = -1;
            GameAction.tiliChangeAction += (tili, infinite) => s_tiliSeen = tili;
            // 2 - 5 would be -3; the setter clamps it to 0 and the listener receives 0.
            GameData.globalData.tili -= 5;
            Assert.Equal(0, GameData.globalData.tili);
            Assert.Equal(0, s_tiliSeen);
            Play.NoErrors();
        });
    }

    // DiffDay counts calendar days by the game clock.
    [Fact]
    public void DiffDayCountsCalendarDays()
    {
        Fresh.Run(() =>
        {
            Engine.Reset();
            // The clock sits one minute after midnight, so a time two minutes earlier counts as
            // one day back: days are counted by calendar date, not by 24 hour spans. The last case
            // spans 21 days to the end of a 28 day month plus 10, giving 31.
            Singleton<Clock>.Instance.SetGameTime(Unix(2026, 3, 10, 0, 1));
            Assert.Equal(1, GameMgr.DiffDay(Unix(2026, 3, 9, 23, 59)));
            Assert.Equal(0, GameMgr.DiffDay(Unix(2026, 3, 10, 0, 0)));
            Assert.Equal(-1, GameMgr.DiffDay(Unix(2026, 3, 11, 0, 0)));
            Assert.Equal(31, GameMgr.DiffDay(Unix(2026, 2, 7, 12, 0)));
        });
    }

    // Quest goals by trigger and the constants' rules, from the shipped files.
    [Fact]
    public void QuestGoalsAndConstantRulesFromTheShippedConfig()
    {
        Fresh.Run(() =>
        {
            Engine.Reset();
            // Loads only the config tables, with no launch and no scene.
            ConfigControl.Load(null);
            Assert.Equal(1000, ConfigDailyQuestDataMgr.Get(1).GetMax());
            Assert.Equal(50, ConfigDailyQuestDataMgr.Get(5).GetMax());
            Assert.Equal(100, ConfigDailyQuestDataMgr.Get(7).GetMax());
            Assert.Equal(1, ConfigDailyQuestDataMgr.Get(8).GetMax());
            // The newbie constant holds player 10001 at level 1 with clothes 1, the values a first
            // launch is checked for.
            Assert.Equal(new List<int> { 10001, 1, 1 }, ConfigConstantDataMgr.GetInts("newbieplayermsg"));

            // The shipped bound hours are "8,22" on a Wednesday, both hours inclusive, and "0,23" on a Sunday.
            Assert.False(ConfigConstantDataMgr.IsInPurchaseBindTime(Unix(2026, 3, 11, 7, 59)));
            Assert.True(ConfigConstantDataMgr.IsInPurchaseBindTime(Unix(2026, 3, 11, 8, 0)));
            // Hours are matched as whole hours, so 22:59 still counts as hour 22 and falls inside
            // the bound.
            Assert.True(ConfigConstantDataMgr.IsInPurchaseBindTime(Unix(2026, 3, 11, 22, 59)));
            Assert.False(ConfigConstantDataMgr.IsInPurchaseBindTime(Unix(2026, 3, 11, 23, 0)));
            Assert.True(ConfigConstantDataMgr.IsInPurchaseBindTime(Unix(2026, 3, 15, 23, 0)));
        });
    }

    // The shop lists by tab and shop, the wheel's weights, the skill a level has.
    [Fact]
    public void PurchaseListsWheelWeightsAndSkillsByLevel()
    {
        Fresh.Run(() =>
        {
            Engine.Reset();
            ConfigControl.Load(null);
            Assert.Equal(ShippedPurchases(2, 2), ConfigPurchaseDataMgr.GetPurchaseDataByType(ConfigPurchaseDataMgr.PurchaseType.Gold, ConfigPurchaseDataMgr.ShopType.Purchase).Select(p => p.id));
            Assert.Equal(ShippedPurchases(2, 1), ConfigPurchaseDataMgr.GetPurchaseDataByType(ConfigPurchaseDataMgr.PurchaseType.Gold, ConfigPurchaseDataMgr.ShopType.Shop).Select(p => p.id));
            Assert.Contains(40060105, ShippedPurchases(2, 2));

            // A fixed seed keeps the 10000 draws, and so the counts, the same on every run.
            UnityEngine.Random.seed = 7;
            // Sized 9 so that slots 1 to 8 index it directly; index 0 is never expected.
            int[] drawn = new int[9];
            for (int i = 0; i < 10000; i++)
            {
                drawn[ConfigLuckyWheelDataMgr.GetRandomItem(ConfigLuckyWheelDataMgr.Flag.Quan_Dozen)]++;
            }
            // Weights of slots 1 to 8 sum to 100, so each slot should get about weight × 100 of
            // the 10000 draws, with ±150 allowed; slot 1 has weight 0 and is then required to be
            // exactly 0.
            int[] weights = { 0, 0, 5, 10, 15, 15, 20, 15, 20 };
            for (int slot = 1; slot <= 8; slot++)
            {
                Assert.InRange(drawn[slot], weights[slot] * 100 - 150, weights[slot] * 100 + 150);
            }
            Assert.Equal(0, drawn[1]);

            // Level 0 has no skill; levels 2 and 3 of player 10001 map to 1101 and 1102.
            Assert.Null(ConfigSkillDataMgr.GetByJob_Lv(10001, 0));
            Assert.Equal(1101, ConfigSkillDataMgr.GetByJob_Lv(10001, 2).id);
            Assert.Equal(1102, ConfigSkillDataMgr.GetByJob_Lv(10001, 3).id);
            Assert.Equal(1202, ConfigSkillDataMgr.GetByJob_Lv(10002, 30).id);
        });
    }
}
