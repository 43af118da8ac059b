using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Drives the game as the host does: launch, frames, clicks by path, what the screen shows.
public static class Play
{
    public const string Box = "GUI/AnchorCenter/MessageBox/";
    public const string Reward = "GUI/AnchorCenter/RewardWindow/AnchorC/Center/Panel/";

    // Guide progress of a player who has finished the newbie guide: the last step's next id.
    public static int GuideDone
    {
        get
        {
            string file = Path.Combine(AppContext.BaseDirectory, "assets", "config", "ConfigGuideData.json");
            return JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray()
                .Max(row => row.GetProperty("next_id").GetInt32());
        }
    }

    // The host's start: the splash scene, until it hands on to the start scene.
    public static void Launch()
    {
        GameHost.Boot();
        for (int frame = 0; At("GameMgr") == null; frame++)
        {
            Assert.True(frame < 200, "the splash did not load the start scene");
            Engine.Frame();
        }
    }

    // A returning player: the saved guide progress is set before the launch.
    public static void LaunchReturning(int guideId = -1)
    {
        Engine.Reset();
        PlayerPrefs.SetString("Player_GuideDataFlag", "{\"m_guide_id\":" + (guideId < 0 ? GuideDone : guideId) + "}");
        PlayerPrefs.Save();
        Launch();
        Wait(2);
    }

    public static void Wait(float seconds)
    {
        Engine.Run(seconds);
    }

    // Frames until the condition holds, for what arrives from outside (a server's reply) in real time.
    public static void Until(Func<bool> condition, double wallSeconds = 10)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(wallSeconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
        }
    }

    public static void Do(string command)
    {
        var output = new StringWriter();
        GameHost.Execute(command, output);
        Assert.Equal("", output.ToString());
        NoErrors();
    }

    public static void Click(string path)
    {
        Do("click " + path);
    }

    public static string Show(string path = "")
    {
        var output = new StringWriter();
        GameHost.Show(path, output);
        return output.ToString();
    }

    public static void NoErrors()
    {
        Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
    }

    // A returning player who has passed level 1 (the endless mode is open).
    public static void LaunchPastLevelOne()
    {
        Engine.Reset();
        PlayerPrefs.SetString("Player_DungeonDataFlag", "{\"m_cur\":1001002,\"cur_StarReward_Lv\":0}");
        PlayerPrefs.SetString("Player_DungeonSubDatasFlag", "[{\"dung_id\":1001001,\"dung_st1\":1,\"dung_st2\":0,\"dung_st3\":0}]");
        PlayerPrefs.Save();
        LaunchReturning();
    }

    public static void OpenMap()
    {
        Click("GUI/AnchorCenter/MainWindow/AnchorBR/btns/BTN-LevelStart");
        Wait(1);
    }

    // From the main menu: the map, stage `stage` of chapter 1001, its Play button.
    public static void PlayStage(string stage)
    {
        OpenMap();
        Click("GUI/AnchorCenter/MapWindow/AnchorCenter/MapScroll/Dungeon/1001/" + stage);
        Click("GUI/AnchorCenter/MapWindow/AnchorCenter/LevelDetail/Bg/BTN-Play");
    }

    public static void OpenEndlessShop()
    {
        Click("GUI/AnchorCenter/MainWindow/AnchorBR/btns/BTN-WuJingStart");
        Wait(1);
    }

    public static GameObject At(string path)
    {
        return Engine.FindPath(path);
    }

    public static string Text(string path)
    {
        return At(path).GetComponent<UILabel>().text;
    }

    public static bool Shown(string path)
    {
        GameObject go = At(path);
        return go != null && go.activeInHierarchy;
    }

    public static bool Opened(string bundle)
    {
        return WindowManager.Instance.OpenedWindows().Contains(bundle);
    }

    public static bool InTask()
    {
        return Module<KupaoModeMgr>.Instance != null && Module<KupaoModeMgr>.Instance.taskMode;
    }

    // A local time as the server's clock gives it, in Unix seconds.
    public static int Unix(int year, int month, int day, int hour, int minute)
    {
        return (int)new DateTimeOffset(new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Local)).ToUnixTimeSeconds();
    }

    public static string Tip(int id)
    {
        return ConfigTipsDataMgr.Get(id).content;
    }

    // The game clock at a local hour of a fixed day, as the server's time answer sets it: a shortfall
    // gets the bound real-money offer inside the purchase_day_* hours, else the tip and the shop.
    public static void SetHour(int hour)
    {
        Singleton<Clock>.Instance.SetGameTime(Unix(2026, 6, 1, hour, 0));
    }
}
