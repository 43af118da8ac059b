/*
 * Exercises the endless run end to end through the host's click and key commands. Each test builds
 * a run with StartRun, or with OpenEndlessShop and StartFromShop, then steps frames with the
 * game-time Until or Play.Wait and places items ahead of the player. It then checks player state,
 * KupaoData counters, window paths and saved data. The helpers read the running game's single
 * Player, mode manager and KupaoData instances, so a test reads them only after the run has begun.
 * Every test body runs inside Fresh.Run, and the death test gives one data folder to two runs so
 * the second launch sees what the first saved.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The endless run: from the endless shop's start, through the run, to the result window.
public class RunTests
{
    /// <summary>
    /// Path prefixes of the endless shop, the run's HUD and the revive dialog inside the HUD.
    /// Callers append child paths, and TrimEnd('/') turns a prefix back into the node itself.
    /// </summary>
    const string Shop = "GUI/AnchorCenter/KupaoShopWindow/";
    const string Hud = "GUI/AnchorCenter/HUDWindow/";
    const string Revive = "GUI/AnchorCenter/HUDWindow/Panel_Center/ReviveDialog/";

    // A returning player who has passed level 1 (endless mode is open), in the endless shop.
    static void OpenEndlessShop()
    {
        Play.LaunchPastLevelOne();
        // The seed is set after the launch, so draws made through UnityEngine.Random from the shop
        // onward start from the same point in each test. Assertions such as the magic lamp pickup
        // in the death test lean on that repeatable sequence.
        UnityEngine.Random.seed = 7;
        Play.OpenEndlessShop();
    }

    static KupaoModeInfinite Mode
    {
        // Casts the current mode to the infinite mode. It reads Module<KupaoModeMgr>.Instance
        // directly, so callers first make sure a run exists, as the null check in StartFromShop's
        // condition does.
        get { return Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>(); }
    }

    /// <summary>
    /// Steps frames on game time rather than the wall clock Play.Until uses. The budget is
    /// gameSeconds * 40 frames, so 15 gives 600 and 0.5 gives 20, and the loop stops as soon as the
    /// condition holds. The condition is evaluated once more for the assertion, so a condition met
    /// on the last frame still passes.
    /// </summary>
    internal static void Until(Func<bool> condition, float gameSeconds)
    {
        for (int i = 0; i < gameSeconds * 40 && !condition(); i++)
        {
            Engine.Frame();
        }
        Assert.True(condition(), "not reached in " + gameSeconds + " s");
    }

    // Start from the shop, let the countdown run out, and wait for the run to start.
    internal static void StartRun()
    {
        OpenEndlessShop();
        StartFromShop();
    }

    static void StartFromShop()
    {
        // The click starts the countdown, and the condition waits it out without pressing Go. Runs
        // begun here therefore have no perfect start, which the second test checks.
        Play.Click(Shop + "AnchorBR/btn_start");
        Until(() => Module<KupaoModeMgr>.Instance != null && Mode.isStarted, 15);
        Play.NoErrors();
    }

    internal static void RunUntilDead()
    {
        // The budget is up to 120 game seconds at 40 frames each. With no input the player runs on
        // until isDead is set.
        Until(() => Player.Instance.isDead, 120);
    }

    // On through the rainbow stage to the track's next piece, then one lane to that side.
    static void PastTheRainbowInto(string button)
    {
        // The rainbow stage counts as left when the scene type returns to Terrain, so the lane
        // change lands on the first piece after it. The revive and friend tests rely on what that
        // piece holds in the chosen lane.
        Until(() => Singleton<SceneHelper>.Instance.type == SceneController.Types.Rainbow, 40);
        Until(() => Singleton<SceneHelper>.Instance.type == SceneController.Types.Terrain, 30);
        // A press and release pair on a HUD lane button moves one lane.
        Play.Do("press " + Hud + button);
        Play.Do("release " + Hud + button);
    }

    // Places an item of that config id in the player's lane, dz ahead.
    static void Place(int itemId, float dz)
    {
        // The item is set at ground height at the player's current x, so it lies in the same lane.
        // Item.Create's result is asserted, so a failed creation stops the test here.
        Vector3 pos = Player.Instance.cachedTr.position;
        Assert.True(Item.Create(itemId, Singleton<SceneHelper>.Instance.scene.dynamicObjectsTransform,
            new Vector3(pos.x, 0, pos.z + dz), Quaternion.identity, Vector3.one));
    }

    // An obstacle dz ahead that does the player no harm: the run's one knock stays the only one.
    static void PassUnharmed(float dz, float seconds)
    {
        // Relies on the caller having taken exactly one knock before, as the obstacle test does.
        // The hp range leaves one point for the fuel that drains during the wait.
        float hp = Player.Instance.playerInfo.hp;
        Place(23001, dz);
        Play.Wait(seconds);
        Assert.Equal(1, Singleton<KupaoData>.Instance.numKnocks);
        Assert.InRange(Player.Instance.playerInfo.hp, hp - 1, hp);
    }

    [Fact]
    public void StartPaysStaminaCountsDownAndStartsWithGodBuffStartPropsAndBless()
    {
        Fresh.Run(() =>
        {
            OpenEndlessShop();
            // The start shield (800 gold) is bought and so ticked; the bless costs 10 diamonds.
            Play.Click(Shop + "AnchorL/SCV_Items/Item/ShopItem#2/btn_buy");
            // Buying the shield alone does not show the bless label; it appears only once the
            // bless is bought.
            Assert.False(Play.Shown(Shop + "AnchorBR/lb_bless"));
            Play.Click(Shop + "AnchorL/SCV_Items/Item/ShopItem#4/btn_buy");
            // After both buys the shield sits in the bag as item 20002, and the bless is one of
            // three buff ids drawn at random. The diamonds are down to zero, so a fresh save
            // starts with exactly the bless's 10.
            Assert.Equal(1, GameData.GetItemNum(20002));
            int bless = GameData.globalData.bless_infinite;
            Assert.Contains(bless, new[] { 17001, 18001, 24001 });
            Assert.Equal(0, GameData.diamond);
            Assert.Equal(ConfigBuffDataMgr.Get(bless).desc, Play.Text(Shop + "AnchorBR/lb_bless"));
            int tili = GameData.globalData.tili;

            Play.Click(Shop + "AnchorBR/btn_start");
            // Stamina is paid on the click, before the countdown. Until Go the player is disabled,
            // the mode is not started and no distance has been covered.
            Assert.Equal(tili - 1, GameData.globalData.tili);
            Until(() => SingletonWindow<HUDPrepareWindow>.Instance.IsOpened, 10);
            Assert.False(Player.Instance.enabled);
            Assert.False(Mode.isStarted);
            Assert.Equal(0f, Player.Instance.playerInfo.distance);

            // The Go button lights up in the last half second: pressing it is a perfect start.
            GameObject go = Engine.FindPath("GUI/AnchorCenter/HUDPrepareWindow/Panel_br/Btn");
            Until(() => go.GetComponent<BoxCollider>().enabled, 5);
            Play.Click("GUI/AnchorCenter/HUDPrepareWindow/Panel_br/Btn");
            Assert.Equal(1, Singleton<KupaoData>.Instance.perfectStartTimes);
            Assert.True(Player.Instance.HasBuff(14001));
            Assert.True(Player.Instance.enabled);

            // Once started, the start props are consumed. The shield leaves the bag and becomes
            // hasShield, and the bless becomes a buff while its saved id is cleared to 0, so a
            // later run does not get it again.
            Until(() => Mode.isStarted, 2);
            Assert.True(Player.Instance.HasBuffs(Buff.Types.God));
            Assert.True(SingletonWindow<HUDWindow>.Instance.IsOpened);
            Assert.Equal(0, GameData.GetItemNum(20002));
            Assert.True(Player.Instance.hasShield);
            Assert.True(Player.Instance.HasBuff(bless));
            Assert.Equal(0, GameData.globalData.bless_infinite);
            Play.NoErrors();
        });
    }

    [Fact]
    public void TimedOutCountdownIsNoPerfectStartAndTheRunGrowsDistanceAndScoreReachesMaxSpeedAndDrainsFuelOnTheHud()
    {
        Fresh.Run(() =>
        {
            // StartRun waits out the countdown without pressing Go, so no perfect start is counted
            // and no Accel buff is given.
            StartRun();
            Assert.Equal(0, Singleton<KupaoData>.Instance.perfectStartTimes);
            Assert.False(Player.Instance.HasBuffs(Buff.Types.Accel));
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            float distance = info.distance;
            float hp = info.hp;
            // After six seconds of running, speed equals lvData.max_speed and distance has grown
            // past 100 while equalling the z position to one decimal. Over the same time hp, the
            // fuel, has dropped by more than 5.
            Play.Wait(6);
            Assert.Equal(Player.Instance.lvData.max_speed, Player.Instance.speed);
            Assert.True(info.distance > distance + 100);
            Assert.Equal(Player.Instance.cachedTr.position.z, info.distance, 1);
            Assert.True(info.hp < hp - 5);
            Assert.True(Singleton<KupaoData>.Instance.gameSeconds > 5);

            // The label reads hp/hpMax, and the shown hp may be up to one above the truncated
            // value. For example, hp 87.4 passes whether 87 or 88 is shown.
            string[] shownHp = Play.Text(Hud + "Panel_TopLeft/HpBar/lab_hp").Split('/');
            Assert.InRange(int.Parse(shownHp[0]), (int)info.hp, (int)info.hp + 1);
            Assert.Equal((int)info.hpMax, int.Parse(shownHp[1]));
            Assert.Equal(info.hp / info.hpMax, Engine.FindPath(Hud + "Panel_TopLeft/HpBar/spr_bar").GetComponent<UISprite>().fillAmount, 2);
            // The label follows the score (it is drawn before the player moves in a frame).
            int shown = int.Parse(Play.Text(Hud + "Panel_TopRight/lab_score"));
            Assert.InRange(shown, Singleton<KupaoData>.Instance.GetTotalScore() - 5, Singleton<KupaoData>.Instance.GetTotalScore());
            Play.NoErrors();
        });
    }

    [Fact]
    public void DeathEndsInTheResultThatCreditsGoldKeepsHighScoreAndCountsDailyTasks()
    {
        // One data folder serves both runs: the second Fresh.Run launches on what the first saved
        // before GameHost.Quit.
        string folder = Fresh.NewDataFolder();
        Fresh.Run(() =>
        {
            StartRun();
            // Today's tasks: an endless score of 1000 and 100 coins in one run.
            GameData.ClearAllTasks();
            // After ClearAllTasks these two are added in this order, which is the order the later
            // GetTask(0) and GetTask(1) checks expect.
            GameData.AddTask(1, 0, 1000, 0);
            GameData.AddTask(7, 0, 100, 0);
            int gold = GameData.gold;
            RunUntilDead();
            // Right at death the revive dialog is still hidden. After 2.1 s it shows and the game
            // is paused with timeScale 0.
            Assert.False(Engine.FindPath(Revive.TrimEnd('/')).activeInHierarchy);
            Play.Wait(2.1f);
            Assert.True(Play.Shown(Revive + "btn_revive"));
            Assert.Equal(0f, Time.timeScale);

            // The revive countdown runs out; exit goes to the result.
            Play.Wait(7);
            KupaoData kd = Singleton<KupaoData>.Instance;
            // The result adds the level's bonus percent (no talent or suit bonus at level 1).
            int score = kd.GetTotalScore() * (100 + Mathf.FloorToInt(Player.Instance.lvData.add_point)) / 100;
            int coins = kd.GetTotalCoins() * (100 + Mathf.FloorToInt(Player.Instance.lvData.add_gold)) / 100;
            // The count of 21001 pickups, not the coin total, is what the coin task's progress is
            // checked against.
            int coinItems = kd.FindItem(21001).num;
            Play.Click(Revive + "btn_exit");
            // This run picked up a magic lamp: its reward comes first, then the result.
            Assert.NotNull(kd.FindItem(21006));
            Play.Wait(4);
            Assert.Equal("RewardWindow", string.Join(",", WindowManager.Instance.OpenedWindows()));
            // The lamp's reward may add gold, so gold is read again after it and the result's
            // coins are checked on top of that value.
            Assert.True(GameData.gold >= gold);
            gold = GameData.gold;
            Play.Click(Play.Reward + "BtnOk");
            Play.Wait(5);
            Assert.Equal("KupaoResultWindow", string.Join(",", WindowManager.Instance.OpenedWindows()));
            Assert.Equal(gold + coins, GameData.gold);
            // Fresh data has no earlier best, so the boosted score becomes the best.
            Assert.Equal(score, GameData.resultData.LastKuapoHighScore);
            Assert.Contains("PassPanel/Bestscore/score: text=\"" + score + "\"", Play.Show("GUI/AnchorCenter/KupaoResultWindow"));
            // Task progress is capped at each task's target, so a score of 2200 counts as 1000.
            Assert.Equal(Math.Min(score, 1000), GameData.GetTask(0).num);
            Assert.Equal(Math.Min(coinItems, 100), GameData.GetTask(1).num);

            // Again: back to the endless shop, which shows the new best score.
            Play.Click("GUI/AnchorCenter/KupaoResultWindow/AnchorBottom/btn_again");
            Play.Wait(4);
            Assert.Contains("KupaoShopWindow", WindowManager.Instance.OpenedWindows());
            Assert.Equal(score.ToString(), Play.Text(Shop + "AnchorTR/Top/score"));
            Play.NoErrors();
            GameHost.Quit();
        }, folder);

        // The next launch keeps the best score and the gold.
        Fresh.Run(() =>
        {
            // A plain Launch with no Engine.Reset and no prefs set, so the state comes only from
            // the shared folder.
            Play.Launch();
            Play.Wait(2);
            Assert.True(GameData.resultData.LastKuapoHighScore > 0);
            Assert.True(GameData.gold > 1000);
            Play.OpenEndlessShop();
            Assert.Equal(GameData.resultData.LastKuapoHighScore.ToString(), Play.Text(Shop + "AnchorTR/Top/score"));
            Play.NoErrors();
        }, folder);
    }

    [Fact]
    public void AHigherBestScoreIsKept()
    {
        Fresh.Run(() =>
        {
            StartRun();
            // The best is set far above what this run scores, so the dialog shows the gap to it
            // and the result leaves it unchanged.
            GameData.resultData.LastKuapoHighScore = 1000000;
            RunUntilDead();
            // At 9.5 s after death the revive dialog is still shown. Its content label carries the
            // gap 1000000 - score, computed from the unboosted total.
            Play.Wait(9.5f);
            int score = Singleton<KupaoData>.Instance.GetTotalScore();
            Assert.Contains("lab_content: text=\"差" + (1000000 - score) + "分可超越历史最佳\"", Play.Show(Revive));
            Play.Click(Revive + "btn_exit");
            Play.Wait(4);
            Play.Click(Play.Reward + "BtnOk");
            Play.Wait(5);
            Assert.Contains("KupaoResultWindow", WindowManager.Instance.OpenedWindows());
            Assert.Equal(1000000, GameData.resultData.LastKuapoHighScore);
            Play.NoErrors();
        });
    }

    [Fact]
    public void ThePickedUpReviveGivesOneAutomaticReviveAtTheSameSpotRefillingFuelWithoutRaisingItsMaximum()
    {
        Fresh.Run(() =>
        {
            OpenEndlessShop();
            // Role 10002 in its second suit, which adds 10 fuel.
            GameData.SetPlayerLevel(10002, 1);
            GameData.SucceedAddAndSetClothes(10002, 2);
            GameData.globalData.curPlayerId = 10002;
            StartFromShop();
            float hpMax = Player.Instance.playerInfo.hpMax;
            // hpMax is the level table's life plus the suit's 10.
            Assert.Equal(ConfigPlayerLvDataMgr.GetData(10002, 1).life + 10, hpMax);
            Assert.Equal(0, Mode.reviveCount);
            // The pickup in the left lane after the rainbow raises reviveCount to 1.
            PastTheRainbowInto("Panel_BottomLeft/btn_left");
            Until(() => Mode.reviveCount == 1, 5);
            RunUntilDead();
            Player dead = Player.Instance;
            float z = dead.cachedTr.position.z;
            Play.Wait(2.1f);
            // The automatic revive puts in a new Player instance, so the dead one is kept to
            // compare. The new one keeps hpMax, refills hp to within one, gets the God buff and
            // starts within 5 of the death z. reviveCount drops back to 0.
            Assert.NotSame(dead, Player.Instance);
            Assert.False(Player.Instance.isDead);
            Assert.Equal(hpMax, Player.Instance.playerInfo.hpMax);
            Assert.InRange(Player.Instance.playerInfo.hp, hpMax - 1, hpMax);
            Assert.True(Player.Instance.HasBuffs(Buff.Types.God));
            Assert.Equal(0, Mode.reviveCount);
            Assert.InRange(Player.Instance.cachedTr.position.z, z, z + 5);
            Assert.False(Engine.FindPath(Revive.TrimEnd('/')).activeInHierarchy);

            // The second death has no revive left: the paid revive dialog opens.
            RunUntilDead();
            Play.Wait(2.1f);
            Assert.True(Play.Shown(Revive + "btn_revive"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void PaidReviveCostsTwentyDiamondsMoreEachTimeUpToHundred()
    {
        Fresh.Run(() =>
        {
            StartRun();
            GameData.diamond = 400;
            // Six rounds at 400 diamonds: 20 + 40 + 60 + 80 + 100 + 100 = 400. The loop spends
            // every diamond, so the seventh revive has none to pay with.
            int[] costs = { 20, 40, 60, 80, 100, 100 };
            for (int i = 0; i < costs.Length; i++)
            {
                RunUntilDead();
                Play.Wait(2.1f);
                // Prefixing the round index makes a mismatch name the round it happened in.
                Assert.Equal(i + ":" + costs[i], i + ":" + Play.Text(Revive + "btn_revive/lab_cost"));
                int diamonds = GameData.diamond;
                Play.Click(Revive + "btn_revive");
                Play.Wait(0.5f);
                Assert.Equal(diamonds - costs[i], GameData.diamond);
                Assert.Equal(i + 1, Singleton<KupaoData>.Instance.numRevives);
                Assert.False(Player.Instance.isDead);
                // After each paid revive and 0.5 s, the player is alive again and timeScale is
                // back to 1.
                Assert.Equal(1f, Time.timeScale);
            }

            // Out of diamonds: the revive asks to buy some and the run stays over.
            RunUntilDead();
            Play.Wait(2.1f);
            Play.Click(Revive + "btn_revive");
            Assert.Equal(0, GameData.diamond);
            Assert.Contains("MessageBox", WindowManager.Instance.OpenedWindows());
            Assert.True(Player.Instance.isDead);
            Play.NoErrors();
        });
    }

    [Fact]
    public void HudButtonsAndKeysSteerOneLaneAtATimeWithinTheTrack()
    {
        Fresh.Run(() =>
        {
            StartRun();
            // There are three tracks, indexed -1, 0 and 1, at x -4, 0 and 4 as the position checks
            // show.
            Assert.Equal(3, Singleton<SceneHelper>.Instance.trackNum);
            Play.Do("press " + Hud + "Panel_BottomLeft/btn_left");
            // The press sets targetTrack at once, and curTrack and x follow during the next
            // second.
            Assert.Equal(-1, Player.Instance.targetTrack);
            Play.Wait(1);
            Assert.Equal(-1, Player.Instance.curTrack);
            Assert.Equal(-4f, Player.Instance.cachedTr.position.x, 1);
            Play.Do("release " + Hud + "Panel_BottomLeft/btn_left");

            Play.Do("keydown D");
            Play.Wait(1);
            Play.Do("keyup D");
            Assert.Equal(1, Player.Instance.curTrack);
            Assert.Equal(4f, Player.Instance.cachedTr.position.x, 1);
            Play.Do("keydown A");
            Play.Do("keyup A");
            Play.Wait(1);
            Assert.Equal(0, Player.Instance.curTrack);
            Assert.Equal(0f, Player.Instance.cachedTr.position.x, 1);
            // The counters count presses regardless of the lane reached: btn_left and A make two,
            // and D makes one.
            Assert.Equal(2, Singleton<KupaoData>.Instance.numLeftPress);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numRightPress);
            Play.NoErrors();
        });
    }

    [Fact]
    public void JumpingOverAnObstacleIsAnOvertakeWithScoreAndPropeller()
    {
        Fresh.Run(() =>
        {
            StartRun();
            // Two seconds in, so the obstacle is placed ahead of a running player.
            Play.Wait(2);
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            // The obstacle is placed 14 ahead and the jump pressed 0.15 s later, so the player is
            // in the air while passing it. The overtake is counted mid-air, and buff 10001 is
            // given at that point.
            Place(23001, 14);
            Play.Wait(0.15f);
            float score = info.score;
            float hp = info.hp;
            Play.Click(Hud + "Panel_BottomRight/btn_jump");
            Assert.True(Player.Instance.isJump);
            Play.Wait(0.4f);
            Assert.True(Player.Instance.cachedTr.position.y > 1);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numOvers);
            Assert.True(Player.Instance.HasBuff(10001));
            Play.Wait(1);
            Assert.False(Player.Instance.isJump);
            Assert.Equal(0f, Player.Instance.cachedTr.position.y, 2);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numJumps);
            // A clean overtake adds at least 10 score and costs no knock. The only hp lost is
            // about 1.5 s of drain, which is under 5.
            Assert.True(info.score >= score + 10);
            Assert.True(info.hp > hp - 5);
            Assert.Equal(0, Singleton<KupaoData>.Instance.numKnocks);

            // A second overtake within 3 s is a combo of 2, shown on the HUD.
            Place(23001, 14);
            Play.Wait(0.15f);
            Play.Click(Hud + "Panel_BottomRight/btn_jump");
            Play.Wait(0.4f);
            Assert.Equal(2, Singleton<KupaoData>.Instance.numOvers);
            Assert.Equal(2, Singleton<KupaoData>.Instance.comboParms2.val);
            Assert.Equal("2", Play.Text(Hud + "Panel_BottomLeft/Combo/lab_num"));
            Assert.Equal(0, Singleton<KupaoData>.Instance.numKnocks);
            Play.NoErrors();
        });
    }

    [Fact]
    public void PickupsAddScoreGoldEnergyAndHpAsConfiguredAndStartTheirBuffs()
    {
        Fresh.Run(() =>
        {
            StartRun();
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            KupaoData kd = Singleton<KupaoData>.Instance;
            float score = info.score;
            float coins = info.coins;
            // A coin placed 3 ahead is collected within 0.2 s. Its base 50 score and 10 coins are
            // scaled by the run's ratios, so totalScoreRatio 0.2 gives 60 score.
            Place(21002, 3);
            Play.Wait(0.2f);
            Assert.Equal(1, kd.FindItem(21002).num);
            Assert.Equal(score + 50 * (1 + kd.totalScoreRatio), info.score, 3);
            Assert.Equal(coins + 10 * (1 + kd.totalCoinsRatio), info.coins, 3);

            float energy = info.energy;
            Place(21014, 3);
            Play.Wait(0.2f);
            // The energy gain is not scaled: it is exactly 10.
            Assert.Equal(energy + 10, info.energy);

            // Fifteen seconds of drain leave hp more than 20 below max, so the 20 hp of item 21008
            // is not cut off at hpMax. The range allows one point of drain during the 0.2 s.
            Play.Wait(15);
            float hp = info.hp;
            Assert.True(hp < info.hpMax - 20);
            Place(21008, 3);
            Play.Wait(0.2f);
            Assert.InRange(info.hp, hp + 19, hp + 20);

            Place(21003, 3);
            Play.Wait(0.2f);
            // Item 21003 starts buff 11001, the buff the later buff test removes as the magnet.
            Assert.True(Player.Instance.HasBuff(11001));
            Play.NoErrors();
        });
    }

    [Fact]
    public void ObstacleKnocksAndCostsHpUnlessImmuneAndAShieldAbsorbsOneHit()
    {
        Fresh.Run(() =>
        {
            StartRun();
            // Waiting 2.5 s lets the start's God buff run out, so the first obstacle hurts.
            Play.Wait(2.5f);
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            KupaoData kd = Singleton<KupaoData>.Instance;
            Assert.False(Player.Instance.HasBuffs(Buff.Types.God));
            float hp = info.hp;
            Place(23002, 4);
            Play.Wait(0.2f);
            Assert.Equal(1, kd.numKnocks);
            // A knock costs 30 hp, or 31 with drain, and pushes speed below zero. It also grants
            // the God buff that covers the next check.
            Assert.InRange(info.hp, hp - 31, hp - 30);
            Assert.True(Player.Instance.speed < 0);
            Assert.True(Player.Instance.HasBuffs(Buff.Types.God));

            // Under the God buff the next obstacle is knocked away.
            PassUnharmed(2, 0.2f);

            // A propeller (key W) makes the player immune too.
            Play.Wait(2.5f);
            // The 2.5 s wait before this lets the knock's God buff end, so only the propeller
            // keeps the next obstacle harmless.
            Play.Do("keydown W");
            Play.Do("keyup W");
            Assert.True(Player.Instance.HasBuffs(Buff.Types.Propeller));
            PassUnharmed(6, 0.2f);
            // Each buff is removed after its check, so every case stands on its own.
            Player.Instance.RemoveBuff(Buff.Types.Propeller);

            // Stealth lets obstacles pass through, the Zoom buff (the giant) knocks them away.
            Player.Instance.AddBuff(13001);
            PassUnharmed(6, 0.4f);
            Player.Instance.RemoveBuff(Buff.Types.Stealth);

            Player.Instance.AddBuff(15001);
            PassUnharmed(6, 0.2f);
            Player.Instance.RemoveBuff(Buff.Types.Zoom);
            Play.Wait(0.5f);

            // A picked-up shield takes one hit and is gone.
            Place(21007, 3);
            Play.Wait(0.2f);
            Assert.True(Player.Instance.hasShield);
            // The shield absorbs the hit: numKnocks stays 1, hp barely moves and the shield is
            // used up.
            PassUnharmed(4, 0.2f);
            Assert.False(Player.Instance.hasShield);
            Play.NoErrors();
        });
    }

    [Fact]
    public void TheTrackDonutsFillTheEnergyAndTheSkillCastsAtFullEnergyOnly()
    {
        Fresh.Run(() =>
        {
            StartRun();
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            // At the start energy is below 100, so the press casts nothing.
            Play.Do("press " + Hud + "Panel_BottomLeft/btn_skill");
            Play.Do("release " + Hud + "Panel_BottomLeft/btn_skill");
            Assert.False(Player.Instance.HasBuff(10003));
            // The wait ends only when energy equals 100f exactly, so it must stop at 100 rather
            // than pass it.
            Until(() => info.energy == 100f, 30);
            Play.Do("press " + Hud + "Panel_BottomLeft/btn_skill");
            Play.Do("release " + Hud + "Panel_BottomLeft/btn_skill");
            // Casting spends all the energy, starts buff 10003 and puts the skill at UI position 0
            // on cooldown.
            Assert.Equal(0f, info.energy);
            Assert.True(Player.Instance.HasBuff(10003));
            Assert.True(Player.Instance.FindSkillByUIPosMaxLv(0).isCD);
            Play.NoErrors();
        });
    }

    [Fact]
    public void TheTrackBringsAQteAJumpPadAndBothPortalsWhoseStagesLeadBackToIt()
    {
        Fresh.Run(() =>
        {
            StartRun();
            SceneHelper scene = Singleton<SceneHelper>.Instance;
            HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
            // The track brings these in order: a QTE that opens and, with no input, closes, then a
            // jump pad, then the rainbow stage.
            Until(() => hud.startQTE, 30);
            Until(() => !hud.startQTE, 10);
            Until(() => Player.Instance.isJumpPad, 5);
            Until(() => scene.type == SceneController.Types.Rainbow, 10);
            float distance = Player.Instance.playerInfo.distance;
            float hp = Player.Instance.playerInfo.hp;
            // Inside the rainbow z is under 100, while distance holds the run total. Back on the
            // terrain, z is within 50 of that distance and hp has not drained.
            Assert.True(Player.Instance.cachedTr.position.z < 100);
            Until(() => scene.type == SceneController.Types.Terrain, 30);
            Assert.Equal(hp, Player.Instance.playerInfo.hp);
            Assert.InRange(Player.Instance.cachedTr.position.z, distance, distance + 50);

            // The next piece's portal leads to the boss, whose attack triggers lie in the right lane.
            Until(() => scene.type == SceneController.Types.Boss, 30);
            // invertTouch mirrors the steering, so btn_left targets track 1.
            Assert.True(Mode.invertTouch);
            // Steering is mirrored in the boss stage.
            Play.Do("press " + Hud + "Panel_BottomLeft/btn_left");
            Play.Do("release " + Hud + "Panel_BottomLeft/btn_left");
            Assert.Equal(1, Player.Instance.targetTrack);
            // The stage ends at the third attack, before the end of its track.
            Until(() => Mode.transmit == IKupaoMode.TransmitTypes.None, 30);
            Assert.True(Player.Instance.cachedTr.position.z < 590);
            Until(() => scene.type == SceneController.Types.Terrain, 3);
            Assert.False(Mode.invertTouch);
            Play.NoErrors();
        });
    }

    [Fact]
    public void AnUnownedFriendOnTheTrackPausesTheRunForItsDialogAndClosingResumes()
    {
        Fresh.Run(() =>
        {
            StartRun();
            const string Friend = Hud + "Panel_Center/FriendshipDialog/";
            // The right lane after the rainbow holds a friend the player does not own, so a dialog
            // opens instead of a pickup.
            PastTheRainbowInto("Panel_BottomRight/btn_right");
            Until(() => Play.Shown(Friend.TrimEnd('/')), 5);
            // The dialog pauses the game. Its labels show the gift and the price, and z stays put
            // for a second.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("金币+10  油量+10", Play.Text(Friend + "skill/lb_tips"));
            Assert.Equal("10", Play.Text(Friend + "sp_price/lb_price"));
            float z = Player.Instance.cachedTr.position.z;
            Play.Wait(1);
            Assert.Equal(z, Player.Instance.cachedTr.position.z);

            // Closing unpauses the game, and the player moves more than 10 in a second. Item 21032
            // was never collected.
            Play.Click(Friend + "btn_close");
            Assert.False(Play.Shown(Friend.TrimEnd('/')));
            Assert.Equal(1f, Time.timeScale);
            Play.Wait(1);
            Assert.True(Player.Instance.cachedTr.position.z > z + 10);
            Assert.Null(Singleton<KupaoData>.Instance.FindItem(21032));
            Play.NoErrors();
        });
    }

    [Fact]
    public void AnOwnedFriendIsPickedUpWithGoldAndFuelTimesItsLevel()
    {
        Fresh.Run(() =>
        {
            OpenEndlessShop();
            // Giving role 10002 level 3 makes the friend on the same track piece owned, so it is
            // picked up.
            GameData.SetPlayerLevel(10002, 3);
            StartFromShop();
            KupaoData kd = Singleton<KupaoData>.Instance;
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            PastTheRainbowInto("Panel_BottomRight/btn_right");
            float hp = 0, coins = 0;
            // The lambda records hp and coins on every frame until the friend is found, so they
            // hold the values of the frame before the pickup. The extra call in Until's assertion
            // returns true without overwriting them.
            Until(() =>
            {
                if (kd.FindItem(21032) != null)
                {
                    return true;
                }
                hp = info.hp;
                coins = info.coins;
                return false;
            }, 5);
            Assert.False(Play.Shown(Hud + "Panel_Center/FriendshipDialog"));
            // At level 3 the gift is 10 per level: 30 coins scaled by totalCoinsRatio, and 30 fuel
            // less up to 0.1 of drain.
            Assert.Equal(coins + 30 * (1 + kd.totalCoinsRatio), info.coins, 3);
            Assert.InRange(info.hp, hp + 29.9f, hp + 30);
            Play.NoErrors();
        });
    }

    [Fact]
    public void QteRightPressesScoreAndAWrongPressCloses()
    {
        Fresh.Run(() =>
        {
            StartRun();
            HUDWindow hud = SingletonWindow<HUDWindow>.Instance;
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;
            // Item 24006 opens a QTE and slows the game to timeScale 0.3.
            Place(24006, 3);
            Play.Wait(0.3f);
            Assert.True(hud.startQTE);
            Assert.Equal(0.3f, Time.timeScale);
            float score = info.score;
            int arrows = 0;
            // Up to six arrows are shown, and the loop stops at the first inactive one. Each arrow
            // is answered with the matching lane button, btn-move001 being the left one.
            for (int i = 1; i <= 6; i++)
            {
                GameObject arrow = Engine.FindPath(Hud + "Panel_Center/QTEPanel/arrows/arrow" + i);
                if (!arrow.activeSelf)
                {
                    break;
                }
                string button = arrow.GetComponent<UISprite>().spriteName == "btn-move001" ? "Panel_BottomLeft/btn_left" : "Panel_BottomRight/btn_right";
                Play.Do("press " + Hud + button);
                Play.Do("release " + Hud + button);
                arrows++;
            }
            Play.Wait(0.1f);
            Assert.False(hud.startQTE);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numQTEs);
            // Each correct arrow scores at least 50, so 4 arrows add at least 200. Finishing also
            // gives buff 10002.
            Assert.True(info.score >= score + arrows * 50);
            Assert.True(Player.Instance.HasBuff(10002));

            // A wrong press ends the next one without a score.
            Play.Wait(4);
            Place(24006, 3);
            Play.Wait(0.3f);
            Assert.True(hud.startQTE);
            // The wrong press is the opposite of the first arrow's direction.
            string wrong = Engine.FindPath(Hud + "Panel_Center/QTEPanel/arrows/arrow1").GetComponent<UISprite>().spriteName == "btn-move001" ? "Panel_BottomRight/btn_right" : "Panel_BottomLeft/btn_left";
            Play.Do("press " + Hud + wrong);
            Play.Do("release " + Hud + wrong);
            Play.Wait(1);
            Assert.False(hud.startQTE);
            Assert.Equal(1f, Time.timeScale);
            // numQTEs stays 1: a QTE that ends on a wrong press is not counted.
            Assert.Equal(1, Singleton<KupaoData>.Instance.numQTEs);

            // With no press at all it closes when its time (a second per arrow) is up.
            Play.Wait(2);
            Place(24006, 3);
            Play.Wait(0.3f);
            Assert.True(hud.startQTE);
            // The QTE is still open at 2.5 s and closed by 6 s.
            Play.Wait(2.5f);
            Assert.True(hud.startQTE);
            Play.Wait(3.5f);
            Assert.False(hud.startQTE);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numQTEs);
            Play.NoErrors();
        });
    }

    [Fact]
    public void PauseResumesAfterTheCountdownAndQuitGoesToTheMainMenu()
    {
        Fresh.Run(() =>
        {
            StartRun();
            // Pausing sets timeScale 0, and z stays the same for the next second.
            Play.Click(Hud + "Panel_BottomLeft/btn_pause");
            Assert.Equal(0f, Time.timeScale);
            float z = Player.Instance.cachedTr.position.z;
            Play.Wait(1);
            Assert.Equal(z, Player.Instance.cachedTr.position.z);
            Play.Click(Hud + "Panel_Center/PauseDialog/btn_resume");
            // Resume shows a countdown from 3. The game is still paused after 1 s and running
            // again after 3 s.
            Assert.Equal("3", Play.Text(Hud + "Panel_Center/ReadyDialog/lab_num"));
            Assert.True(Play.Shown(Hud + "Panel_Center/ReadyDialog"));
            Play.Wait(1);
            Assert.Equal(0f, Time.timeScale);
            Play.Wait(2);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Player.Instance.cachedTr.position.z > z + 10);

            // Space pauses the game too.
            Play.Do("keydown Space");
            Play.Do("keyup Space");
            Assert.Equal(0f, Time.timeScale);
            // Quit opens the message box, and clicking its btn_cancel is followed by the main
            // menu, timeScale 1 and no player.
            Play.Click(Hud + "Panel_Center/PauseDialog/btn_quit");
            Play.Click(Play.Box + "btn_cancel");
            Play.Wait(4);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("MainWindow", WindowManager.Instance.OpenedWindows());
            Assert.True(Player.Instance == null);
            Play.NoErrors();
        });
    }

    [Fact]
    public void BuffsMagnetThrowCoinsMudAndExtraFuelActAsTheirTableSays()
    {
        Fresh.Run(() =>
        {
            StartRun();
            Play.Wait(2.5f);
            KupaoData kd = Singleton<KupaoData>.Instance;
            KupaoData.PlayerInfo info = Player.Instance.playerInfo;

            // The magnet pulls a coin from the next lane.
            Player.Instance.AddBuff(11001);
            Vector3 pos = Player.Instance.cachedTr.position;
            Assert.True(Item.Create(21002, Singleton<SceneHelper>.Instance.scene.dynamicObjectsTransform,
                new Vector3(pos.x + 4, 0, pos.z + 15), Quaternion.identity, Vector3.one));
            Play.Wait(0.5f);
            Assert.Equal(1, kd.FindItem(21002).num);
            Player.Instance.RemoveBuff(Buff.Types.Magnet);

            // Thrown coins fly ahead and become collectable where they land.
            pos = Player.Instance.cachedTr.position;
            // Buff 21001 throws ten coin items that start disabled. After a second each one is
            // enabled and lies 50 to 80 ahead of where the throw began.
            Player.Instance.AddBuff(21001);
            Play.Wait(0.1f);
            Item[] thrown = LayerDefine.Instance.Items.GetComponentsInChildren<Item>().Where(i => i.itemId == 21001 && !i.enabled).ToArray();
            Assert.Equal(10, thrown.Length);
            Play.Wait(1);
            Assert.All(thrown, i => Assert.True(i.enabled));
            Assert.All(thrown, i => Assert.InRange(i.transform.position.z, pos.z + 50, pos.z + 80));

            // Mud slows the player and locks the steering until the func button is tapped 5 times.
            Play.Wait(3);
            // Obstacle 23003 gives buff 14097, under which btn_left leaves targetTrack at 0. Five
            // btn_func taps replace that buff with 14091.
            Place(23003, 4);
            Play.Wait(0.3f);
            Assert.True(Player.Instance.HasBuff(14097));
            Play.Do("press " + Hud + "Panel_BottomLeft/btn_left");
            Play.Do("release " + Hud + "Panel_BottomLeft/btn_left");
            Assert.Equal(0, Player.Instance.targetTrack);
            for (int i = 0; i < 5; i++)
            {
                Play.Click(Hud + "Panel_BottomRight/btn_func");
            }
            Assert.False(Player.Instance.HasBuff(14097));
            Assert.True(Player.Instance.HasBuff(14091));

            // The score buff doubles what a pick-up scores.
            float ratio = kd.totalScoreRatio;
            Player.Instance.AddBuff(17001);
            float score = info.score;
            Place(21002, 3);
            Play.Wait(0.2f);
            Assert.Equal(score + 50 * 2 * (1 + ratio), info.score, 3);

            // Extra fuel takes an obstacle's damage first.
            Play.Wait(3);
            // Buff 24001 adds 20 of extra fuel as hpEx. The obstacle's hit empties it, and hp
            // loses at most a point of drain.
            Player.Instance.AddBuff(24001);
            Assert.Equal(20f, info.hpEx);
            float hp = info.hp;
            Place(23001, 4);
            Play.Wait(0.2f);
            Assert.Equal(0f, info.hpEx);
            Assert.InRange(info.hp, hp - 1, hp);
            Play.NoErrors();
        });
    }
}
