/*
 * Checks the game's HTTP requests to a local game server started inside each test: time sync,
 * ranking, setting a name, code exchange, and a server that never answers. StartServer picks a
 * free loopback port, starts GameServer.Server on it and writes that port into the server_url
 * constant, so later requests from the game reach it; the handle is disposed when the test's using
 * scope ends. Tests launch as a returning player first, then click through windows and wait with
 * Play.Until for replies. Busy reports the busy window, which several tests check has closed once
 * replies have arrived.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The game's requests to the game server stand-in, started on a free loopback port; the constants row
// server_url points the game at it.
public class ServerTests
{
    const string Main = "GUI/AnchorCenter/MainWindow/";
    const string Setting = "GUI/AnchorCenter/SettingWindow/AnchorCenter/";

    static int FreePort()
    {
        // Port 0 lets the operating system pick a free port; the probe is stopped at once so the
        // server can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static IDisposable StartServer(string exchangeFile = null)
    {
        int port = FreePort();
        IDisposable server = GameServer.Server.Start(port, exchangeFile);
        // Written into the loaded config row, so it applies to requests made after this line.
        ConfigConstantDataMgr.Get("server_url").value = "http://127.0.0.1:" + port + "/bl/";
        return server;
    }

    static bool Busy
    {
        // Reads the busy window object's own active flag, not whether its parents are active.
        get { return Engine.FindPath("GUI/BusyWindow").activeSelf; }
    }

    static string Message
    {
        get { return Play.Text(Play.Box + "lab_text"); }
    }

    const string CloseSignIn = "GUI/AnchorCenter/SignGiftWindow/AnchorCenter/Bg/Btn_close";

    /// <summary>
    /// Closes the ranking if it is already open, so the wait below sees it open again; stage 1 gets
    /// three stars before the ranking button is clicked.
    /// </summary>
    static void OpenRanking()
    {
        if (SingletonWindow<RankWindow>.Instance.IsOpened)
        {
            Play.Click("GUI/AnchorCenter/RankWindow/AnchorCenter/BTN-Close");
        }
        GameData.SetDungeonStar(1001001, 1, 1, 1);
        Play.Click(Main + "AnchorTL/btns/BTN-Rank");
        Play.Until(() => SingletonWindow<RankWindow>.Instance.IsOpened);
    }

    [Fact]
    public void SignInWithoutServerTimeSyncsTheClockThenOpensSignIn()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            using IDisposable server = StartServer();
            // Before any request the clock is not yet synchronised.
            Assert.False(Singleton<Clock>.Instance.IsTimeSynchronized());
            Play.Click(CloseSignIn);
            // The ranking is tapped before the time reply arrives; each reply is read as its own.
            GameData.SetDungeonStar(1001001, 1, 1, 1);
            // Both taps are sent back to back, so the ranking is requested while the time reply is
            // still pending.
            UICamera.Click(Engine.FindPath(Main + "AnchorTL/btns/BTN-SignGift"));
            UICamera.Click(Engine.FindPath(Main + "AnchorTL/btns/BTN-Rank"));
            Play.Until(() => SingletonWindow<SignGiftWindow>.Instance.IsOpened && SingletonWindow<RankWindow>.Instance.IsOpened);
            Assert.True(Singleton<Clock>.Instance.IsTimeSynchronized());
            // The synchronised clock lies within a minute of real UTC time.
            Assert.InRange(Singleton<Clock>.Instance.seconds, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
            Assert.False(Busy);
            Play.NoErrors();
        });
    }

    [Fact]
    public void RankingSendsTheBestScoreAndShowsThePlayersPlaceAndItsDailyReward()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            using IDisposable server = StartServer();
            // Best score of 550 is sent with the ranking request; the server places it ninth.
            GameData.resultData.LastKuapoHighScore = 550;
            OpenRanking();
            Assert.Equal(9, GameData.globalData.lastRank);
            Assert.Contains(GameData.GetRankDatas(), r => r.device_id == SystemInfo.deviceUniqueIdentifier && r.score == 550);
            string rows = Play.Show("GUI/AnchorCenter/RankWindow/AnchorCenter/RankList");
            // The list shows ten rows carrying a player name.
            Assert.Equal(10, rows.Split('\n').Count(line => line.Contains("/player_name:")));
            Assert.Contains("RankList/Item8/bg: sprite=bg-phb002", rows);
            Assert.False(Busy);

            int gold = GameData.gold;
            Play.Click("GUI/AnchorCenter/RankWindow/AnchorCenter/BTN-Get");
            // Claiming the daily reward adds gold and hides the button; re-running Init keeps it
            // hidden, so the claim is not offered again.
            Assert.True(GameData.gold > gold);
            Assert.False(Engine.FindPath("GUI/AnchorCenter/RankWindow/AnchorCenter/BTN-Get").activeSelf);
            SingletonWindow<RankWindow>.Instance.Init();
            Assert.False(Engine.FindPath("GUI/AnchorCenter/RankWindow/AnchorCenter/BTN-Get").activeSelf);
            Play.NoErrors();
        });
    }

    [Fact]
    public void SetNameRefusesBadNamesSavesAnUnrankedNameAndSendsARankedOne()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            using IDisposable server = StartServer();
            OpenRanking();
            // Place 0 before any score is stored in this test.
            Assert.Equal(0, GameData.globalData.lastRank);
            SingletonWindow<SetNameWindow>.Instance.Open();
            UIInput input = Engine.FindPath("GUI/AnchorCenter/SetNameWindow/AnchorCenter/Input").GetComponent<UIInput>();
            Assert.False(string.IsNullOrEmpty(input.value));
            string ok = "GUI/AnchorCenter/SetNameWindow/AnchorCenter/BtnOk";
            // A blank name is refused without a message, leaving the window open; GM and a
            // 17-letter name each bring up their own tip.
            input.value = "   ";
            Play.Click(ok);
            Assert.True(SingletonWindow<SetNameWindow>.Instance.IsOpened);
            input.value = "GM";
            Play.Click(ok);
            Assert.Equal(Play.Tip(10015), Message);
            input.value = "abcdefghijklmnopq";
            Play.Click(ok);
            Assert.Equal(Play.Tip(10016), Message);
            input.value = "Runner";
            Play.Click(ok);
            // A player with no place has the name saved locally at once and the window closes.
            Assert.Equal("Runner", GameData.globalData.name);
            Assert.False(SingletonWindow<SetNameWindow>.Instance.IsOpened);

            // Allowing a rename and a best score of 50 puts the player at place 13 on this server.
            GameData.globalData.canModifyName = 1;
            GameData.resultData.LastKuapoHighScore = 50;
            OpenRanking();
            Assert.Equal(13, GameData.globalData.lastRank);
            // The rename button is found by name among the ranking's colliders; Single fails
            // unless exactly one matches.
            GameObject rename = Engine.FindPath("GUI/AnchorCenter/RankWindow").GetComponentsInChildren<BoxCollider>()
                .Select(c => c.gameObject).Single(go => go.name == "btn_changename");
            UICamera.Click(rename);
            Play.Click("GUI/AnchorCenter/SetNameWindow/AnchorCenter/BtnRandomName");
            string random = input.value;
            // A ranked player's name stays unchanged until the server answers, then takes the
            // random name, which also appears in the ranking data and list.
            Play.Click(ok);
            Assert.Equal("Runner", GameData.globalData.name);
            Play.Until(() => GameData.globalData.name == random);
            Assert.Contains(GameData.GetRankDatas(), r => r.name == random);
            Assert.Contains("player_name: text=\"" + random + "\"", Play.Show("GUI/AnchorCenter/RankWindow/AnchorCenter/RankList"));

            // A name with a query separator reaches the server whole.
            SingletonWindow<SetNameWindow>.Instance.Open();
            input.value = "Tom&Jerry";
            Play.Click(ok);
            Play.Until(() => GameData.globalData.name == "Tom&Jerry");
            Assert.Contains(GameData.GetRankDatas(), r => r.name == "Tom&Jerry");
            Play.NoErrors();
        });
    }

    [Fact]
    public void ExchangeGivesACodeForCouponsInsideTheWindowUpToThePlayersLimit()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            using IDisposable server = StartServer();
            // Config id of the coupon item used to pay for an exchange.
            int coupon = ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan");
            SingletonWindow<SettingWindow>.Instance.Open();
            Play.Click(Setting + "SetPanel/btn_change");
            Play.Until(() => Engine.FindPath(Setting + "ExchangePanel").activeSelf);
            // The panel shows a cost of 10 and 3 left.
            Assert.Equal("10", Play.Text(Setting + "ExchangePanel/need"));
            Assert.Equal("3", Play.Text(Setting + "ExchangePanel/left/num"));

            // With no coupons the button shows tip 10021 with no confirm box.
            Play.Click(Setting + "ExchangePanel/btn");
            Assert.Equal(Play.Tip(10021), Message);

            GameData.SetItemNum(coupon, 25);
            // 25 coupons pay for two exchanges of 10, leaving 5; each confirmed exchange is waited
            // for by the code count reaching i.
            for (int i = 1; i <= 2; i++)
            {
                Play.Click(Setting + "ExchangePanel/btn");
                Play.Click(Play.Box + "btn_sure");
                Play.Until(() => GameData.GetExchangeCodeList().Count == i);
            }
            // Sorted first, so the order in which the codes were added does not matter.
            Assert.Equal(new[] { "RUN-7Q2K-0001", "RUN-7Q2K-0002" }, GameData.GetExchangeCodeList().OrderBy(c => c));
            Assert.Equal(5, GameData.GetItemNum(coupon));

            GameData.SetItemNum(coupon, 25);
            // With coupons again, a third try is refused with tip 10025 and no code is added.
            Play.Click(Setting + "ExchangePanel/btn");
            Assert.Equal(Play.Tip(10025), Message);
            Assert.Equal(2, GameData.GetExchangeCodeList().Count);
            Play.NoErrors();
        });
    }

    [Fact]
    public void ExchangeRefusesOutsideTheWindowAndWhenNoCodeIsLeft()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            string file = Path.Combine(Fresh.NewDataFolder(), "exchange.json");
            // Zero stock and an empty code list, so the window is open but no code can be given.
            File.WriteAllText(file, "{\"begin_time\":0,\"end_time\":2000000000,\"stock\":0,\"cost_num\":1,\"times\":1,\"desc\":\"\",\"prize_desc\":\"\",\"codes\":[]}");
            using IDisposable server = StartServer(file);
            GameData.SetItemNum(ConfigConstantDataMgr.GetInt("luckywheel_canexchange_usequan"), 5);
            SingletonWindow<SettingWindow>.Instance.Open();
            Play.Click(Setting + "SetPanel/btn_change");
            Play.Until(() => Engine.FindPath(Setting + "ExchangePanel").activeSelf);
            Play.Click(Setting + "ExchangePanel/btn");
            Play.Click(Play.Box + "btn_sure");
            // The server's refusal arrives as tip 10024, and no code is stored.
            Play.Until(() => Message == Play.Tip(10024));
            Assert.Empty(GameData.GetExchangeCodeList());

            // Moving the end to one second before the synchronised clock closes the window; tip
            // 10022 then shows with no confirm box.
            GameData.exchangeData.end_time = (int)Singleton<Clock>.Instance.seconds - 1;
            Play.Click(Setting + "ExchangePanel/btn");
            Assert.Equal(Play.Tip(10022), Message);
            Play.NoErrors();
        });
    }

    [Fact]
    public void TheEndlessResultsRankButtonSendsTheScoreAndOpensTheRanking()
    {
        Fresh.Run(() =>
        {
            // An endless run, not a level, so its result comes from KupaoResultWindow.
            RunTests.StartRun();
            using IDisposable server = StartServer();
            RunTests.RunUntilDead();
            // Waits out the revive dialog, exits, and closes a lamp reward if one opened before
            // the results.
            Play.Wait(9);
            Play.Click("GUI/AnchorCenter/HUDWindow/Panel_Center/ReviveDialog/btn_exit");
            Play.Wait(4);
            if (SingletonWindow<RewardWindow>.Instance.IsOpened)
            {
                Play.Click(Play.Reward + "BtnOk");
            }
            Play.Wait(5);
            int score = GameData.resultData.LastKuapoHighScore;
            Assert.True(score > 0);
            Play.Click("GUI/AnchorCenter/KupaoResultWindow/AnchorBottom/btn_levelup");
            Play.Until(() => SingletonWindow<RankWindow>.Instance.IsOpened);
            Assert.Contains(GameData.GetRankDatas(), r => r.device_id == SystemInfo.deviceUniqueIdentifier && r.score == score);
            // The place is one more than the number of rows with a higher score; e.g. 4 higher
            // rows put the player fifth.
            Assert.Equal(GameData.GetRankDatas().Count(r => r.score > score) + 1, GameData.globalData.lastRank);
            Assert.Contains("/bg: sprite=bg-phb002", Play.Show("GUI/AnchorCenter/RankWindow/AnchorCenter/RankList"));
            Play.NoErrors();
        });
    }

    [Fact]
    public void AServerThatDoesNotAnswerClosesTheBusyWindowAndTheGameGoesOn()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            // A free port with no server bound, so the sign-in request cannot connect.
            ConfigConstantDataMgr.Get("server_url").value = "http://127.0.0.1:" + FreePort() + "/bl/";
            Play.Click(CloseSignIn);
            Play.Click(Main + "AnchorTL/btns/BTN-SignGift");
            // The busy window closes after the failed request, and sign-in does not open.
            Play.Until(() => !Busy);
            Assert.False(SingletonWindow<SignGiftWindow>.Instance.IsOpened);
            // Other windows still open after the failure.
            Play.Click(Main + "AnchorTR/btns/Down/Sub/Grid/BTN-Setting");
            Assert.True(SingletonWindow<SettingWindow>.Instance.IsOpened);
        });
    }
}
