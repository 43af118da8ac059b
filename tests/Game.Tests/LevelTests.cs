/*
 * Drives chapter-1001 level runs through the game's UI and checks starting a level, winning,
 * replaying a cleared level, dying, running out of time, buying time and the first-launch newbie
 * level. Each test runs inside Fresh.Run, starts a run through PlayFromMap, PlayTimedStage or
 * Play.Launch, then advances the game with Play.Wait or single Engine.Frame steps. RunToResult and
 * RunOutOfTime poll the UI in quarter-second waits until a panel or button shows, and assert that
 * it did within their budget. Lit, GoalSlot and Met read sprite names from the result window, so
 * they are used only after its pass panel is shown.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The run in level mode: start a level, win, lose, buy time, and the newbie level of a first launch.
public class LevelTests
{
    /// <summary>
    /// Scene paths of UI objects; the longer ones are built from the shorter ones, so a moved
    /// window needs a change in one place only.
    /// </summary>
    const string Hud = "GUI/AnchorCenter/HUDWindow/";
    const string Revive = Hud + "Panel_Center/ReviveDialog/";
    const string Result = "GUI/AnchorCenter/LevelResultWindow/";
    const string Stars = Result + "AnchorCenter/BG/left/bg/pass/Star_";
    const string Map = "GUI/AnchorCenter/MapWindow/AnchorCenter/";
    // The map's timed stage: its goal 0 is 1000 m within 32 s.
    const int TimedLevel = 1001003;

    /// <summary>
    /// Casts the level-mode manager's instance on every read, so each access follows whichever run
    /// is current, including one restarted with btn_again.
    /// </summary>
    static KupaoModeTask Mode
    {
        get { return Module<KupaoModeMgr>.Instance.To<KupaoModeTask>(); }
    }

    // A returning player starts stage `stage` of chapter 1001 from the map.
    static void PlayFromMap(string stage)
    {
        Play.LaunchReturning();
        StartFromMap(stage);
    }

    /// <summary>
    /// The seed is set after the stage starts and before the 2-second wait, so the random draws of
    /// the run follow a fixed sequence from one test run to the next.
    /// </summary>
    static void StartFromMap(string stage)
    {
        Play.PlayStage(stage);
        Random.seed = 1;
        Play.Wait(2);
    }

    // A returning player who has cleared stages 1 and 2 starts the timed stage 3 from the map,
    // past the warning that a level-1 character is below its recommended strength.
    static void PlayTimedStage()
    {
        Play.LaunchReturning();
        GameData.SetDungeonStar(1001001, 1, 0, 0);
        GameData.SetDungeonStar(1001002, 1, 0, 0);
        Play.PlayStage("003");
        Play.Click(Box + "btn_cancel");
        Random.seed = 1;
        Play.Wait(2);
    }

    // Clicks `click` if given, then runs on until the result window shows its first-clear or result
    // panel. A magic lamp picked up in the run first shows its reward window, closed here. Returns
    // the gold and diamonds held just before the step that opened the result.
    static int RunToResult(out int diamonds, string click = null)
    {
        // Snapshot taken before the loop in case the result is already showing; inside the loop
        // both values are overwritten on each poll, so what is returned is what was held at the
        // start of the last poll before the result appeared.
        int gold = GameData.gold;
        diamonds = GameData.diamond;
        if (click != null)
        {
            Play.Click(click);
        }
        // At most 400 polls, each either closing the lamp reward or waiting 0.25 s, so waiting
        // alone is capped at 100 s of game time; either the Fitst panel or the BG panel ends the
        // loop.
        for (int i = 0; i < 400 && !Shown(Result + "AnchorCenter/Fitst") && !Shown(Result + "AnchorCenter/BG"); i++)
        {
            gold = GameData.gold;
            diamonds = GameData.diamond;
            if (Shown(Reward + "BtnOk"))
            {
                Play.Click(Reward + "BtnOk");
            }
            else
            {
                Play.Wait(0.25f);
            }
        }
        // If neither panel appeared within the budget, the test fails here instead of in later
        // path lookups.
        Assert.True(Opened("LevelResultWindow"));
        return gold;
    }

    // Runs until the timed goal's clock runs out and the time purchase is offered.
    static void RunOutOfTime()
    {
        // 240 polls of 0.25 s allow up to 60 s, well past the 32 s clock of the timed goal.
        for (int i = 0; i < 240 && !Shown(Revive + "btn_addtime"); i++)
        {
            Play.Wait(0.25f);
        }
        Assert.True(Shown(Revive + "btn_addtime"));
    }

    /// <summary>
    /// Star_1 to Star_3 count as lit only when their sprite is ico-star001; any other sprite is
    /// read as unlit.
    /// </summary>
    static bool Lit(int star)
    {
        return At(Stars + star).GetComponent<UISprite>().spriteName == "ico-star001";
    }

    // Goals 2 and 3 have their slots on the pass panel, their star lit when met.
    static string GoalSlot(int goal)
    {
        // Goal 2 maps to item0 and goal 3 to item1.
        return Result + "AnchorCenter/BG/left/PassPanel/lb_star_reward/item" + (goal - 2);
    }

    static bool Met(int goal)
    {
        return At(GoalSlot(goal) + "/star").GetComponent<UISprite>().spriteName == "ico-star001";
    }

    [Fact]
    public void StartingALevelShowsItsThreeGoalsAndUsesNoStartPropOrBless()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // One start item marked for infinite use and an infinite bless are set up, so the
            // checks at the end can show that starting the level consumed or cleared neither.
            GameData.AddItem(20002, 1);
            ItemShopDataMgr.InfiniteStartUsingItemDict[20002] = true;
            GameData.globalData.bless_infinite = 17001;
            Play.PlayStage("001");
            // 14 s lets the start sequence finish, so the mode reports started and the HUD quests
            // are filled in.
            Play.Wait(14);
            Assert.True(Mode.isStarted);
            Assert.Equal(1001001, Mode.dungeonData.id);
            Assert.True(Shown(Hud + "Panel_Bottom/Quests/Quest1/spr_point"));
            // Quest 2 shows progress out of 1000 and quest 3 out of 10; the progress digits depend
            // on the run, so only the form is checked.
            Assert.Matches(@"^\d+/1000$", Text(Hud + "Panel_Bottom/Quests/Quest2/lab_desc"));
            Assert.Matches(@"^\d+/10$", Text(Hud + "Panel_Bottom/Quests/Quest3/lab_desc"));
            Assert.Equal(1, GameData.FindItem(20002).num);
            Assert.Equal(17001, GameData.globalData.bless_infinite);
            Play.NoErrors();
        });
    }

    [Fact]
    public void WinningPlaysTheWinThenGivesStarsGoldAndTheFirstClearRewardAndOpensTheNextStage()
    {
        Fresh.Run(() =>
        {
            PlayFromMap("001");
            // Single frames, up to 2400, until the mode reports the run ended.
            for (int i = 0; i < 2400 && !Mode.isEnd; i++)
            {
                Engine.Frame();
            }
            Assert.True(Mode.isVictory);
            // On a win, player control is switched off and the animator's base layer is in the win
            // state.
            Assert.False(Player.Instance.enabled);
            Assert.True(Player.Instance.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.win"));
            // Over the next 1.5 s the player keeps moving forward between 28 and 30.5 units, and
            // the result window has not opened yet.
            float z = Player.Instance.cachedTr.position.z;
            Play.Wait(1.5f);
            Assert.InRange(Player.Instance.cachedTr.position.z, z + 28, z + 30.5f);
            Assert.False(Opened("LevelResultWindow"));

            int gold = RunToResult(out int diamonds);
            Assert.True(Shown(Result + "AnchorCenter/Fitst"));
            // The first-clear panel shows 500, and 10 diamonds were added by the time it opened.
            Assert.Equal("500", Text(Result + "AnchorCenter/Fitst/Ico/num"));
            Assert.Equal(diamonds + 10, GameData.diamond);
            Play.Click(Result + "AnchorCenter/Fitst/Black");
            Play.Wait(6);
            Assert.True(Shown(Result + "AnchorCenter/BG/left/PassPanel"));
            // Goal 1 is met on any win, plus one star for each of goals 2 and 3; e.g. only goal 3
            // met gives 2 stars, lighting Star_1 and Star_2 but not Star_3.
            int stars = 1 + (Met(2) ? 1 : 0) + (Met(3) ? 1 : 0);
            Assert.Equal(new[] { true, stars >= 2, stars == 3 }, new[] { Lit(1), Lit(2), Lit(3) });
            int earned = int.Parse(Text(Result + "AnchorCenter/BG/left/PassPanel/sp_gold/lb_gold_num"));
            int goals = (Met(2) ? 200 : 0) + (Met(3) ? 300 : 0);
            // Gold equals the amount before the result, plus 500 for the first clear, plus the
            // run's shown gold, plus 200 and 300 for goals 2 and 3 where met; e.g. 120 earned with
            // only goal 2 met adds 820.
            Assert.Equal(gold + 500 + earned + goals, GameData.gold);
            DungeonSubData record = GameData.GetDungeonData(1001001);
            // The stored per-goal stars match the panel: the first is 1, the other two follow the
            // met goals.
            Assert.Equal(new[] { 1, Met(2) ? 1 : 0, Met(3) ? 1 : 0 }, new[] { record.dung_st1, record.dung_st2, record.dung_st3 });

            Play.Click(Result + "AnchorBottom/btn_next");
            Play.Wait(3);
            Assert.True(Opened("MapWindow"));
            Assert.Equal(1001002, MapWindow.curDungeonId);
            // Next returns to the map with stage 002 selected and its map button's collider
            // enabled.
            Assert.True(At(Map + "MapScroll/Dungeon/1001/002").GetComponent<BoxCollider>().enabled);
            Assert.Equal("第2关", Text(Map + "LevelDetail/Bg/levelname"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void ReplayingAClearedLevelPaysNoRewardTwiceAndKeepsItsStars()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // Stage 2 already holds all three stars and has both of its reward records set before
            // it is replayed.
            GameData.SetDungeonStar(1001001, 1, 0, 0);
            GameData.SetDungeonStar(1001002, 1, 1, 1);
            GameData.SetDungeonRewardData(1001002, 1, 1);
            GameData.SetDungeonRewardData(1001002, 2, 1);
            StartFromMap("002");
            int gold = RunToResult(out int diamonds);
            // No first-clear panel appears on a replay.
            Assert.False(Shown(Result + "AnchorCenter/Fitst"));
            Play.Wait(6);
            Assert.True(Shown(Result + "AnchorCenter/BG/left/PassPanel"));
            // The seeded run meets exactly one of goals 2 and 3; that slot's reward icon stays
            // hidden, so the goal reward is not paid a second time.
            Assert.True(Met(2) != Met(3));
            Assert.False(Shown(GoalSlot(Met(2) ? 2 : 3) + "/icon"));
            int earned = int.Parse(Text(Result + "AnchorCenter/BG/left/PassPanel/sp_gold/lb_gold_num"));
            // Only the run's shown gold is credited, no diamonds are added, and the stage keeps
            // its 3 stars although this run met fewer goals.
            Assert.Equal(gold + earned, GameData.gold);
            Assert.Equal(diamonds, GameData.diamond);
            Assert.Equal(3, GameData.GetDungeonTotalStar(1001002));
            Play.NoErrors();
        });
    }

    [Fact]
    public void DeathThenExitShowsTheFailPanelCreditsGoldAndGivesNoStar()
    {
        Fresh.Run(() =>
        {
            PlayFromMap("001");
            Play.Wait(14);
            // 100 coins are added, then 1000 hp removed to kill the player and bring up the revive
            // dialog.
            Player.Instance.playerInfo.AddCoins(100);
            Player.Instance.playerInfo.AddHp(-1000);
            Play.Wait(3);
            Assert.True(Shown(Revive + "btn_revive"));
            Play.Wait(7.5f);
            // Coin total read just before exiting, to bound the gold credited by the result.
            int coins = Singleton<KupaoData>.Instance.GetTotalCoins(true);
            int gold = RunToResult(out _, Revive + "btn_exit");
            Play.Wait(1);
            Assert.True(Shown(Result + "AnchorCenter/BG/left/FailPanel"));
            Assert.False(Shown(Result + "AnchorCenter/BG/left/PassPanel"));
            Assert.False(Shown(Result + "AnchorBottom/btn_next"));
            Assert.True(Shown(Result + "AnchorBottom/btn_again"));
            Assert.Matches(@"^距离终点还有\d+米$", Text(Result + "AnchorCenter/BG/left/FailPanel/lb_desc"));
            // The gold credited lies between the run's coins and twice that; e.g. 130 coins allow
            // 130 to 260 gold.
            Assert.InRange(GameData.gold - gold, coins, coins * 2);
            int credited = GameData.gold;
            // Six more seconds change neither stars nor gold, so the credit is made only once and
            // no star is given.
            Play.Wait(6);
            Assert.Equal(0, GameData.GetDungeonTotalStar(1001001));
            Assert.Equal(credited, GameData.gold);
            Play.NoErrors();
        });
    }

    [Fact]
    public void RefusingToBuyTimeFailsTheTimedLevel()
    {
        Fresh.Run(() =>
        {
            PlayTimedStage();
            RunOutOfTime();
            Player.Instance.playerInfo.AddCoins(100);
            // Without any click, the time offer is gone after 7.5 s.
            Play.Wait(7.5f);
            Assert.False(Shown(Revive + "btn_addtime"));
            int coins = Singleton<KupaoData>.Instance.GetTotalCoins(true);
            int gold = RunToResult(out int diamonds, Revive + "btn_exit");
            Play.Wait(1);
            Assert.False(Mode.isVictory);
            Assert.True(Shown(Result + "AnchorCenter/BG/left/FailPanel"));
            Assert.False(Shown(Result + "AnchorCenter/Fitst"));
            Assert.InRange(GameData.gold - gold, coins, coins * 2);
            Assert.Equal(diamonds, GameData.diamond);
            // A failed first attempt leaves no record for the timed stage.
            Assert.Null(GameData.GetDungeonData(TimedLevel));

            // Again, buying time to win: this run's magic lamp is rewarded too.
            Play.Click(Result + "AnchorBottom/btn_again");
            // Repeats PlayTimedStage's start from the map detail, with the same warning dismissal
            // and seed.
            Play.Wait(3);
            Play.Click(Map + "LevelDetail/Bg/BTN-Play");
            Play.Click(Box + "btn_cancel");
            Random.seed = 1;
            Play.Wait(2);
            // Ten diamonds, enough here to buy time.
            GameData.diamond = 10;
            RunOutOfTime();
            Play.Click(Revive + "btn_addtime");
            // Stops at the lamp reward or the first-clear panel; the asserts after it require the
            // lamp reward to be showing.
            for (int i = 0; i < 400 && !Shown(Reward + "BtnOk") && !Shown(Result + "AnchorCenter/Fitst"); i++)
            {
                Play.Wait(0.25f);
            }
            Assert.True(Mode.isVictory);
            Assert.True(Shown(Reward + "BtnOk"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void BuyingTimeShortOfDiamondsTakesNothingElseTakesDiamondsAndGivesBackSecondsToFinishInTime()
    {
        Fresh.Run(() =>
        {
            PlayTimedStage();
            Play.SetHour(12);
            // One diamond short of the configured cost.
            GameData.diamond = ConfigConstantDataMgr.GetInt("kupao_revive_cost") - 1;
            RunOutOfTime();
            float seconds = Singleton<KupaoData>.Instance.gameSeconds;
            Play.Click(Revive + "btn_addtime");
            // Short of diamonds, the purchase only opens a message box: diamonds, game clock,
            // revive count and the offer button all stay as they were.
            Assert.True(Opened("MessageBox"));
            Assert.Equal(ConfigConstantDataMgr.GetInt("kupao_revive_cost") - 1, GameData.diamond);
            Assert.Equal(seconds, Singleton<KupaoData>.Instance.gameSeconds);
            Assert.Equal(0, Singleton<KupaoData>.Instance.numRevives);
            Assert.True(Shown(Revive + "btn_addtime"));
            Play.Click(Box + "btn_close");

            Assert.Equal("增加10秒时间", Text(Revive + "btn_addtime/dec"));
            GameData.diamond = 10;
            int diamonds = GameData.diamond;
            seconds = Singleton<KupaoData>.Instance.gameSeconds;
            Play.Click(Revive + "btn_addtime");
            // The cost is taken and the game clock is set back by kupao_revive_time seconds within
            // 0.1 s; e.g. 32.0 s elapsed with a revive time of 10 reads 22.0.
            Assert.Equal(diamonds - ConfigConstantDataMgr.GetInt("kupao_revive_cost"), GameData.diamond);
            float after = Singleton<KupaoData>.Instance.gameSeconds;
            Assert.InRange(after, seconds - ConfigConstantDataMgr.GetInt("kupao_revive_time") - 0.1f, seconds - ConfigConstantDataMgr.GetInt("kupao_revive_time") + 0.1f);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numRevives);
            Assert.False(Shown(Revive + "btn_addtime"));
            Play.Wait(2);
            // The clock keeps running after the purchase: over 2 s of waiting it grows by more
            // than 1 s.
            Assert.True(Singleton<KupaoData>.Instance.gameSeconds > after + 1);
            Assert.False(Mode.isEnd);
            // Up to 400 frames to finish; a victory shows that the seconds bought were enough to
            // reach the goal in time.
            for (int i = 0; i < 400 && !Mode.isEnd; i++)
            {
                Engine.Frame();
            }
            Assert.True(Mode.isVictory);
            Play.NoErrors();
        });
    }

    [Fact]
    public void FirstLaunchPlaysTheNewbieLevelByItselfThenReturnsToTheMainMenu()
    {
        Fresh.Run(() =>
        {
            // A first launch, not a returning player, so the newbie guide starts by itself.
            Play.Launch();
            Play.Wait(3);
            // The game goes straight into stage 1001000 under the first guide, with the prepare
            // window's button hidden.
            Assert.True(GuideWindow.IsTheFirstGuide());
            Assert.True(InTask());
            Assert.Equal(1001000, MapWindow.curDungeonId);
            Assert.Equal(1001000, Mode.dungeonData.id);
            Assert.False(Shown("GUI/AnchorCenter/HUDPrepareWindow/Panel_br/Btn"));
            Play.Wait(5);
            Assert.True(Shown(Hud + "Panel_BottomLeft"));
            // The newbie level's HUD has no pause button.
            Assert.False(Shown(Hud + "Panel_BottomLeft/btn_pause"));
            // No click is passed; the run reaches its result without input.
            RunToResult(out _);
            Assert.True(Mode.isVictory);
            Play.Click(Result + "AnchorCenter/Fitst/Black");
            Play.Wait(6);
            // The guide's target has to be clicked to leave the result for the main menu.
            Play.Click("GUI/AnchorCenter/GuideWindow/Target");
            Play.Wait(4);
            Assert.True(Opened("MainWindow"));
            Assert.False(InTask());
            // The current character is set to the configured default one.
            Assert.Equal(ConfigConstantDataMgr.GetInt("main_default_player_id"), GameData.globalData.curPlayerId);
            Play.NoErrors();
        });
    }
}
