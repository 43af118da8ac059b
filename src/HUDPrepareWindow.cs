/*
 * Shows the start countdown: a row of lights fills with elapsed seconds, and a go button becomes
 * pressable once the time left maps to a perfect-start buff. Activation starts Wait, which plays
 * the opening tween, handles guide step 2030 if current, and then starts CountDown. Press reports
 * the seconds left to the action callback at most once, whether from the button, the guide or the
 * end of the countdown. CloseWithAnimation hides the button, plays the second tween and closes one
 * second later.
 */
using System.Collections;
using UnityEngine;

public class HUDPrepareWindow : SingletonWindow<HUDPrepareWindow> {
    bool hasPress;
    public System.Action<float> action;
    GameObject goBtn;
    
    private int endTime = 3;
    float startTime;

    GameObject goLight;
    TweenPosition tp1;
    TweenPosition tp2;

    public HUDPrepareWindow() : base(WindowDef.LayerType.Panel1) {

    }

    public override string Bundle {
        get { return "HUDPrepareWindow"; }
    }

    protected override void OnStart() {
        base.OnStart();

        goBtn = Find("Panel_br/Btn");
        goLight = Find("Panel_tc/light");
        // Countdown length in seconds from config, replacing the initial 3.
        endTime = ConfigConstantDataMgr.GetInt("perfect_start_countdown");
        // Expects at least two TweenPosition components on the light: the first plays on open, the
        // second on close.
        var tps = goLight.GetComponents<TweenPosition>();
        tp1 = tps[0];
        tp2 = tps[1];

        Register(goBtn).onClick = OnClickGo;

        bool isNewbie = GuideWindow.CurrentNewbieGuideId == ConfigGuideDataMgr.GetFirstGuide().id;

        // During the first newbie guide the button is hidden, and CountDown presses automatically
        // as soon as a buff window is found.
        goBtn.SetActive(!isNewbie);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void OnActive(bool active) {
        base.OnActive(active);

        if (active) {
            StartCoroutine(Wait());
        }
    }

    IEnumerator Wait() {
        tp1.ResetToBeginning();
        tp1.PlayForward();

        CloseAllLight();

        yield return new WaitForSeconds(1f);

        if (GuideWindow.CurrentNewbieGuideId == 2030) {
            // Pauses the mode while the guide is shown; GuidePrefectStart resumes it.
            Module<KupaoModeMgr>.Instance.KupaoMode.Pause(true, true);

            DoFlyingGuide(GuideWindow.CurrentNewbieGuideId);
        }

        yield return new WaitForSeconds(0.1f);
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown() {
        startTime = Time.timeSinceLevelLoad;
        float now = Time.timeSinceLevelLoad;

        int mode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().type != 0 ? 1 : 2;
        ConfigPerfectStartData prefectStartData = null;

        SoundManager.PlayAudio("sys_countdown");

        int second = 0;
        // Polled every 0.03 s; the loop ends once endTime seconds have passed since startTime.
        while ((now - startTime) < endTime) {
            now = Time.timeSinceLevelLoad;

            second = (int)(now - startTime);
            RefleshLight(Mathf.Clamp(second, 0, endTime));

            // The lookup runs only while the collider is disabled, so once a buff window is found
            // the button stays enabled and later polls skip this block.
            if (!goBtn.GetComponent<BoxCollider>().enabled) {
                // Looks up by time left, e.g. endTime 3 with 1.2 s elapsed gives 1.8.
                prefectStartData = ConfigPerfectStartDataMgr.Get(mode, endTime - (now - startTime));
                bool btnActive = (prefectStartData != null && prefectStartData.buff != 0);
                goBtn.GetComponent<BoxCollider>().enabled = btnActive;
                goBtn.GetComponent<UISprite>().color = !btnActive ? Color.black : Color.white;
                goBtn.GetComponent<UIButton>().defaultColor = !btnActive ? Color.black : Color.white;

                if (btnActive) {
                    if (GuideWindow.CurrentNewbieGuideId == 2040
                        ||  GuideWindow.CurrentNewbieGuideId == 3030) {
                        DoFlyingGuide(GuideWindow.CurrentNewbieGuideId);
                    }
                }
                if (btnActive && GuideWindow.CurrentNewbieGuideId == ConfigGuideDataMgr.GetFirstGuide().id) {
                    Press();
                }
            }

            yield return new WaitForSeconds(0.03f);
        }

        // Time ran out without a press, so Press reports 0 after clamping.
        if ((now - startTime) >= endTime) {
            Press();
        }
    }

    void OnClickGo(GameObject go) {
        Press();
    }

    void Press() {
        // Guards against the button, the guide and the timeout each reporting a press.
        if (!hasPress) {
            hasPress = true;

            if (action != null) {
                float now = Time.timeSinceLevelLoad;
                // Values past the deadline clamp to 0; pressing 2.4 s into a 3 s countdown reports
                // 0.6.
                float pressed = Mathf.Clamp(endTime - (now - startTime), 0, int.MaxValue);
                action(pressed);
            }
        }
    }

    void CloseAllLight() {
        var on = goLight.transform.Find("on");
        for (int i = 0; i < on.childCount; i++) {
            on.GetChild(i).gameObject.SetActive(false);
        }
    }

    void RefleshLight(int index) {
        var on = goLight.transform.Find("on");
        for (int i = 0; i < on.childCount; i++) {
            // Child i is lit when i is at most index, so index 1 lights the first two children.
            on.GetChild(i).gameObject.SetActive((index >= i));
            // The sprite depends only on index: every child gets the 001 sprite while index is
            // below the child count and the 003 sprite once it reaches it.
            if (on.childCount > index) {
                on.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = "bg-daoshux001";
            } else {
                on.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = "bg-daoshux003";
            }
        }
    }

    public void CloseWithAnimation() {
        goBtn.SetActive(false);
        tp2.ResetToBeginning();
        tp2.PlayForward();
        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose() {
        yield return new WaitForSeconds(1f);
        Close();
    }

    public void GuidePrefectStart() {
        Module<KupaoModeMgr>.Instance.KupaoMode.Play();
        Press();
    }

    static void DoFlyingGuide(int step) {
        var cgd = ConfigGuideDataMgr.Get(step);
        SingletonWindow<GuideWindow>.Instance.DoFlyingGuide(cgd);
    }
}
