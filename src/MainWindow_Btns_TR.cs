/*
 * Drives the top-right button group. A switch button slides the "Down/Sub" panel, which holds the
 * setting and quit buttons, by playing one of its two TweenPosition components. The other buttons
 * open the settings window or exit the game. isMoving blocks further switch clicks until a tween
 * finishes and calls TweenEnd, which flips isUp, turns the switch button and resets its marker.
 */
using UnityEngine;

public class MainWindow_Btns_TR : DialogBase
{
    private GameObject BTNSwitch;
    private GameObject BTNSetting;
    private GameObject BTNQuit;

    private GameObject Down;
    private GameObject TanhouSwitch;
    private GameObject TanhouSetting;
    private GameObject TanhouQuit;

    private bool isUp = true;
    private bool isMoving = false;

    public MainWindow_Btns_TR(GameObject go)
        : base(go)
    {
        BTNSwitch = Find("Switch/BTN-Switch");
        BTNSetting = Find("Down/Sub/Grid/BTN-Setting");
        BTNQuit = Find("Down/Sub/Grid/BTN-Quit");

        Register(BTNSwitch).onClick = OnClickSwitch;
        Register(BTNSetting).onClick = OnClickSetting;
        Register(BTNQuit).onClick = OnClickQuit;
        // A second quit button, found beside this panel under its parent, shares the same handler.
        Register(go.transform.parent.Find("BTN-Quit").gameObject).onClick = OnClickQuit;

        Down = Find("Down/Sub");
        // Each of the two tweens calls TweenEnd when it finishes, so isUp and isMoving change only
        // at the end of a slide.
        Down.GetComponents<TweenPosition>()[0].onFinished.Add(new EventDelegate(TweenEnd));
        Down.GetComponents<TweenPosition>()[1].onFinished.Add(new EventDelegate(TweenEnd));
        TanhouSwitch = Find("Switch/taohao");
        TanhouSetting = Find("Down/Sub/Grid/BTN-Setting/tanhao");
        TanhouQuit = Find("Down/Sub/Grid/BTN-Quit/tanhao");
    }

    private void OnClickQuit(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();
        PluginRequest.Instance.ExitGame();
    }

    private void OnClickSetting(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        GameAction.CallMainMenuSubWindowBtnClickAction();
        SingletonWindow<SettingWindow>.Instance.Open();
    }

    private void OnClickSwitch(GameObject go)
    {
        if (isMoving)
            return;
        SoundManager.PlayBtnClickSnd();
        isMoving = true;
        // The first tween runs while isUp is true and the second otherwise. ResetToBeginning
        // followed by enabling replays it from its start on each click.
        TweenPosition t = Down.GetComponents<TweenPosition>()[isUp ? 0 : 1];
        t.ResetToBeginning();
        t.enabled = true;
        SoundManager.PlayAudio("sys_winfly");
    }

    private void TweenEnd()
    {
        bool tanshouFlag = true;
        isUp = !isUp;
        isMoving = false;
        // After the flip, isUp true rotates the switch 180 degrees on z and false sets it to 0.
        // The switch marker shows only while isUp is true.
        BTNSwitch.transform.localEulerAngles = !isUp ? new Vector3(0, 0, 0) : new Vector3(0, 0, 180);
        TanhouSwitch.SetActive(isUp == tanshouFlag);
    }

    private void RefleshTaoHao()
    {
        bool tanshouFlag = GameData.CanGetExchangeNum();
        bool settingFlag = false;
        bool quitFlag = false;

        TanhouSetting.SetActive(tanshouFlag);
        TanhouQuit.SetActive(settingFlag);
        // The switch marker's first child follows tanshouFlag and falls back to quitFlag, which is
        // false here.
        TanhouSwitch.transform.GetChild(0).gameObject.SetActive(tanshouFlag ? true : quitFlag);
    }

    public void Reflesh()
    {
        RefleshTaoHao();
    }

    /// <summary>
    /// Acts only when the panel is not up. It goes through OnClickSwitch, so it does nothing while
    /// a tween is running.
    /// </summary>
    public void Up()
    {
        if (!isUp)
        {
            OnClickSwitch(null);
        }
    }

    public void OnExitGame()
    {

    }
}
