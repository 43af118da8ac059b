/*
 * A singleton MonoBehaviour runs the game lifecycle. Awake sets up Unity, builds the Framework and
 * starts loading. Update forwards each frame to the framework, a pause goes to HUDWindow, and
 * quitting saves DataMgr before the framework is disposed. Loading is chained through callbacks:
 * configs, then saved data, game data, name filters and window registration, then resource
 * configs, and only then the choice between newbie play and the main state.
 */
using UnityEngine;
using System;

public class GameMgr : SingletonMonoBehaviour<GameMgr>
{
    private Framework framework_;
    
    protected override void Awake()
    {
        base.Awake();
        InitUnity();
        InitGame();
        InitOther();

        GameDef.InitPlatform();
    }

    void Update()
    {
        TickGame();
    }

    void OnApplicationPause(bool pause)
    {
        PauseGame(pause);
    }

    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        ExitGame();
    }

    private void InitUnity()
    {
        Application.targetFrameRate = 40;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;

        // Seeds Unity's random generator from the system tick count, so separate runs get
        // different sequences.
        UnityEngine.Random.seed = System.Environment.TickCount;
    }

    private void InitOther()
    {
    }

    private void InitGame()
    {
        framework_ = new Framework();
        framework_.Initialize();

        // Everything that depends on config tables sits inside this callback, so it runs only
        // after ConfigControl.Load finishes.
        ConfigControl.Load(() =>
        {
            DataMgr.Load();
            GameData.Init();
            ConfigNameFilterDataMgr.Load();

            WindowManager winMgr = Singleton<WindowManager>.Instance;
            winMgr.Register("RewardWindow");
            winMgr.Register("MessageBox");
            winMgr.Register("GiftBagWindow");
            winMgr.Register("GuideWindow");
            winMgr.Register("LevelupShowWindow");

            Singleton<AssetMgr>.Instance.InitResourceCfg(() =>
            {
                GiftBagWindow.Init();

                if (GuideWindow.IsTheFirstGuide())
                {
                    MapWindow.IntoNewbiePlay();
                }
                else
                {
                    Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
                }
            });
        });
    }

    private void TickGame()
    {
        framework_.Update();
    }

    private void PauseGame(bool pause)
    {
        HUDWindow.OnApplicationPause(pause);
    }

    private void ExitGame()
    {
        DataMgr.Save();
        framework_.Dispose();
    }

    public static void RestartGame()
    {

    }

    /// <summary>
    /// Compares only the Date parts. For example, 23:59 yesterday measured against 00:01 today
    /// gives 1, an earlier time today gives 0, and a later calendar day gives a negative count.
    /// </summary>
    public static int DiffDay(int timestamp)
    {
        System.DateTime nowTime = Singleton<Clock>.Instance.dateTime;
        System.DateTime lastTime = Singleton<Clock>.Instance.GetTime(timestamp);

        int diffDay = (nowTime.Date - lastTime.Date).Days;
        return diffDay;
    }
}
