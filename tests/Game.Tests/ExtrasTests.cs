/*
 * Three small screens, each run in a fresh load through Fresh.Run: a test window whose four
 * sprites change places on button clicks, the splash that fades a logo before the game manager
 * appears, and the frame-rate label that stays empty until about a second has passed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ExtrasTests
{
    const string Test = "GUI/AnchorCenter/TestWindow/AnchorCenter/";

    /// <summary>
    /// Reads sp_1 to sp_4 in index order, so index i of two readings is the same sprite.
    /// </summary>
    static Vector3[] Sprites()
    {
        return Enumerable.Range(1, 4).Select(i => Engine.FindPath(Test + "sp_" + i).transform.localPosition).ToArray();
    }

    [Fact]
    public void TestWindowTurnsItsSpritesRoundTheEllipse()
    {
        Fresh.Run(() =>
        {
            Play.LaunchReturning();
            SingletonWindow<TestWindow>.Instance.Open();
            Vector3[] start = Sprites();
            Play.Click(Test + "btn_left");
            Vector3[] turned = Sprites();
            // Sorted by x then y, the sets match, so the left button only moves the sprites among
            // the same four spots, while the next check requires each sprite to have left its own.
            Assert.Equal(start.OrderBy(p => p.x).ThenBy(p => p.y), turned.OrderBy(p => p.x).ThenBy(p => p.y));
            Assert.All(Enumerable.Range(0, 4), i => Assert.NotEqual(start[i], turned[i]));
            Play.Click(Test + "btn_right");
            Assert.Equal(start, Sprites());
        });
    }

    [Fact]
    public void SplashFadesItsLogoInAndOutThenLoadsTheStart()
    {
        Fresh.Run(() =>
        {
            GameHost.Boot();
            UITexture logo = Engine.FindPath("Splash/Logo").GetComponent<UITexture>();
            Engine.Run(0.25f);
            Assert.InRange(logo.color.a, 0.1f, 0.9f);
            Engine.Run(1f);
            Assert.Equal(1f, logo.color.a);
            Assert.Null(Engine.FindPath("GameMgr"));
            Engine.Run(1f);
            Assert.NotNull(Engine.FindPath("GameMgr"));
            Assert.Null(Engine.FindPath("Splash"));
        });
    }

    [Fact]
    public void FpsWritesFrameTimeAndRateOnceASecond()
    {
        Fresh.Run(() =>
        {
            Play.Launch();
            Engine.Run(0.5f);
            // After half a second the label is empty; once about 1.1 seconds have passed it holds
            // one decimal of milliseconds and a rate in the forties.
            Assert.Equal("", Play.Text("GUI/FPS") ?? "");
            Engine.Run(0.6f);
            Assert.Matches(@"^\d+\.\dms 4\d\.\d\dFPS$", Play.Text("GUI/FPS"));
        });
    }
}
