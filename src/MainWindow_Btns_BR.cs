/*
 * Controls the two bottom-right start buttons of the main window. The level button opens MapWindow
 * and the wujing button opens KupaoShopWindow. Both first call CreatePlayer when the current
 * player's level is 0 or below. The wujing button also requires the player model to be loaded and
 * maxmap to be past wujing_can_play_level. RefleshWujingBtn switches that button between its
 * locked look and its effect, and Show slides the panel with a DOTween move.
 */
using UnityEngine;
using DG.Tweening;

public class MainWindow_Btns_BR : DialogBase
{
    GameObject BtnLevelStart;
    GameObject BtnWuJingStart;
    GameObject StartLevel;
    GameObject StartWuJing;
    Vector3 startPos = new Vector3(-470f, -200f, 0f);
    Vector3 endPos = new Vector3(200f, -200f, 0f);
    UILabel LabWujingCon;
    GameObject GuideWuJing;

    public MainWindow_Btns_BR(GameObject go) : base(go)
    {
        BtnLevelStart = Find("BTN-LevelStart");
        BtnWuJingStart = Find("BTN-WuJingStart");
        StartLevel = Find("BTN-LevelStart/ui_chuangguanmoshi_effect01");
        StartWuJing = Find("BTN-WuJingStart/ui_wujinmoshi_effect01");

        GuideWuJing = Find("BTN-WuJingStart/guide_effect002");

        LabWujingCon = Find<UILabel>("BTN-WuJingStart/BG/Num");
        // Shows the name of the dungeon configured as the wujing requirement.
        LabWujingCon.text = ConfigDungeonDataMgr.Get(ConfigConstantDataMgr.GetInt("wujing_can_play_level")).name;

        Register(BtnLevelStart).onClick = OnClickLevelStart;
        Register(BtnWuJingStart).onClick = OnClickWuJingStart;
    }

    public void OnClickWuJingStart(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        if (!SingletonWindow<MainWindow>.Instance.player.LoadDone)
        {
            return;
        }

        int minmap = 0;
        int maxmap = 0;
        GameData.GetDungeonMinMax(ref minmap, ref maxmap);
        int wujingOpenChapter = ConfigConstantDataMgr.GetInt("wujing_can_play_level");

        // For example, with wujing_can_play_level 5, a maxmap of 5 still shows tip 10014 naming
        // dungeon 5, while 6 proceeds.
        if (maxmap <= wujingOpenChapter)
        {
            var tipsConfig = ConfigTipsDataMgr.Get(10014);
            MessageBox.Open(tipsConfig.caption, string.Format(tipsConfig.content, ConfigDungeonDataMgr.Get(wujingOpenChapter).name), MessageBox.Mode.OkCancelMiddle);
            return;
        }

        if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) <= 0)
        {
            MainWindow_Player.CreatePlayer(0, true);
        }
        else
        {
            SingletonWindow<KupaoShopWindow>.Instance.Open();
        }
    }

    public void OnClickLevelStart(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();

        if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) <= 0)
        {
            MainWindow_Player.CreatePlayer(0, true);
        }
        else
        {
            SingletonWindow<MapWindow>.Instance.Open();
        }
    }

    public void Reflesh()
    {
        RefleshWujingBtn();
    }

    public void RefleshWujingBtn()
    {
        int minmap = 0;
        int maxmap = 0;
        GameData.GetDungeonMinMax(ref minmap, ref maxmap);
        int wujingOpenChapter = ConfigConstantDataMgr.GetInt("wujing_can_play_level");

        // Same threshold as OnClickWuJingStart: the locked background shows at or below it and the
        // effect above it.
        BtnWuJingStart.transform.Find("BG").gameObject.SetActive(maxmap <= wujingOpenChapter);
        StartWuJing.gameObject.SetActive(maxmap > wujingOpenChapter);

        // The guide effect shows only when maxmap is exactly the dungeon after the required one
        // and no Kupao high score is recorded yet.
        GuideWuJing.gameObject.SetActive(maxmap == ConfigDungeonDataMgr.Get(wujingOpenChapter).next_id && GameData.resultData.LastKuapoHighScore == 0);
    }

    /// <summary>
    /// Showing jumps to endPos (x 200) and tweens to startPos (x -470) over 0.5 seconds; hiding
    /// does the reverse. Setting the position first makes every tween start from the same place,
    /// even if a previous tween was halfway.
    /// </summary>
    public void Show(bool show)
    {
        if (show)
        {
            panel.transform.localPosition = endPos;
            panel.transform.DOLocalMove(startPos, 0.5f);
        }
        else
        {
            panel.transform.localPosition = startPos;
            panel.transform.DOLocalMove(endPos, 0.5f);
        }
    }
}
