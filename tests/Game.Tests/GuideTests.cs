/*
 * Drives the newbie guide as a player would. NextStep plays on and clears the reward and
 * first-pass screens until GuideWindow shows a step, and Tap checks that step's id before clicking
 * its Target. Tests launch at a chosen checkpoint, walk the expected step ids, then check the
 * saved guide_id, rewards, levels and open windows. The checkpoint test runs two loads on one data
 * folder so the second sees what the first saved.
 */
using System.Collections.Generic;
using Xunit;
using static Play;

// The newbie guide (GuideWindow) over the rows of assets/config/ConfigGuideData.json.
public class GuideTests
{
    const string Guide = "GUI/AnchorCenter/GuideWindow/";
    const string Hud = "GUI/AnchorCenter/HUDWindow/";

    static bool StepShown()
    {
        return GuideWindow.isActive && Shown(Guide + "Target");
    }

    // Plays on, passing the reward and first-pass screens after a run, until a guide step shows;
    // its id, or 0 when none shows within the time.
    static int NextStep(float seconds = 120)
    {
        // Polls every half second of game time, so the default 120 seconds allows up to 240 checks
        // before giving 0.
        for (float t = 0; t < seconds; t += 0.5f)
        {
            if (StepShown())
            {
                return GuideWindow.CurrentNewbieGuideId;
            }
            // Both screens are checked on each pass and any shown one is clicked, so a run's end
            // screens do not stall the wait.
            foreach (string path in new[] { Reward + "BtnOk", "GUI/AnchorCenter/LevelResultWindow/AnchorCenter/Fitst/Black" })
            {
                if (Shown(path))
                {
                    Play.Click(path);
                }
            }
            Play.Wait(0.5f);
        }
        return 0;
    }

    static void Tap(int step)
    {
        Assert.Equal(step, NextStep());
        Play.Click(Guide + "Target");
    }

    [Fact]
    public void GuideStepsRunInOrderFromTheNewbieLevelToTheAward()
    {
        Fresh.Run(() =>
        {
            Play.Launch();
            var steps = new List<int>();
            int gold = 0;
            int diamond = 0;
            // gold and diamond are read just before each tap, so after the loop they hold the
            // values from before the last step's tap, and the asserts below measure what that tap
            // gave: 2000 gold and 20 diamonds.
            while (GuideWindow.HasNewbieGuide)
            {
                int step = NextStep();
                Assert.NotEqual(0, step);
                steps.Add(step);
                gold = GameData.gold;
                diamond = GameData.diamond;
                Play.Click(Guide + "Target");
            }
            Assert.Equal(new[] { 1000, 2000, 2005, 2010, 2015, 2020, 2025, 2030, 2040, 2050, 3000, 3030, 3050, 3060, 3070, 3080 }, steps);
            Assert.Equal(gold + 2000, GameData.gold);
            Assert.Equal(diamond + 20, GameData.diamond);
            // With every step done the saved checkpoint reads 4000, past the last step id 3080.
            Assert.Equal(4000, GameData.guideData.guide_id);
            Assert.Equal(2, GameData.GetPlayerLevel(10001));
            Assert.True(GameData.GetDungeonTotalStar(1001002) > 0);
            Play.Wait(3);
            Assert.Contains("MainWindow", WindowManager.Instance.OpenedWindows());
            Assert.False(StepShown());
            Play.NoErrors();
        });
    }

    [Fact]
    public void QuitMidGuideReturnsToTheCheckpoint()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning(2015);
            foreach (int step in new[] { 2015, 2020, 2025, 2030, 2040 })
            {
                Tap(step);
            }
            Play.Wait(3);
            // After the five taps the guide is at 2050 inside a level; quitting from the pause
            // dialog and cancelling the box brings back the main menu with step 2015 showing and
            // 2015 saved.
            Assert.Equal(2050, GuideWindow.CurrentNewbieGuideId);
            Play.Click(Hud + "Panel_BottomLeft/btn_pause");
            Play.Click(Hud + "Panel_Center/PauseDialog/btn_quit");
            Play.Click(Box + "btn_cancel");
            Assert.Equal(2015, NextStep(10));
            Assert.Contains("MainWindow", WindowManager.Instance.OpenedWindows());
            Assert.Equal(2015, GameData.guideData.guide_id);
            Play.NoErrors();
        });
    }

    [Fact]
    public void ReturningPlayerPastTheGuideSeesNoStep()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            Assert.False(GuideWindow.HasNewbieGuide);
            Assert.False(InTask());
            Assert.Contains("MainWindow", WindowManager.Instance.OpenedWindows());
            Play.OpenMap();
            Play.Wait(1);
            Assert.Contains("MapWindow", WindowManager.Instance.OpenedWindows());
            Assert.False(StepShown());
            Play.NoErrors();
        });
    }

    // The level-up step saves 2015 as its checkpoint, so a new launch resumes at the map button
    // and neither repeats the level-up nor lowers the level again (step 2000 resets it).
    [Fact]
    public void NextLaunchResumesAtTheSavedCheckpoint()
    {
        // The folder is passed to both runs rather than captured, because a body run by Fresh.Run
        // must capture nothing; sharing it lets the second launch read the first's save.
        string folder = Fresh.NewDataFolder();
        Fresh.Run(() =>
        {
            Play.LaunchReturning(2000);
            Tap(2000);
            Tap(2005);
            Assert.Equal(2010, NextStep());
            // While 2010 shows, the saved checkpoint is already 2015, which is where the next
            // launch resumes with level 2 kept.
            Assert.Equal(2015, GameData.guideData.guide_id);
            GameHost.Quit();
        }, folder);
        Fresh.Run(() =>
        {
            Play.Launch();
            Assert.Equal(2015, NextStep());
            Assert.Equal(2, GameData.GetPlayerLevel(10001));
            Play.NoErrors();
        }, folder);
    }

    // trigger_type 0 steps go on only from their target; 2030 (trigger_type 1) from a tap anywhere.
    [Fact]
    public void TapBesideTheTargetGoesOnOnlyWhereTheStepAllowsIt()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning(2015);
            Assert.Equal(2015, NextStep());
            // A click on the Mask beside the target leaves step 2015 showing and current.
            Play.Click(Guide + "Mask");
            Assert.True(StepShown());
            Assert.Equal(2015, GuideWindow.CurrentNewbieGuideId);
            Tap(2015);
            Tap(2020);
            Tap(2025);
            Assert.Equal(2030, NextStep());
            // At step 2030 the player cannot move; a tap on the Mask moves on to 2040 and movement
            // comes back.
            Assert.False(GuideWindow.CanPlayerMove);
            Play.Click(Guide + "Mask");
            Assert.Equal(2040, GuideWindow.CurrentNewbieGuideId);
            Assert.True(GuideWindow.CanPlayerMove);
            Play.NoErrors();
        });
    }
}
