/*
 * Shows a splash texture loaded from StreamingAssets and fades it by a state machine. The states
 * run None, then FadeIn once the texture loads, then FadeWaiting, then FadeOut, and finally load
 * sceneWaitLoad and return to None. Each frame in which the state is not None, the current alpha
 * is written to the splash texture's color.
 */
using UnityEngine;
using System;
using System.Collections;

public class SplashScreen : MonoBehaviour
{
    public bool showSplash = false;
    public float fadeSpeed;
    public float waitTime = 0;
    public bool waitForInput = false;
    public string sceneWaitLoad;
    public UITexture  splashSprite;
    private int index;

    private float _timeFadingInFinished;
    private float _alpha = 0.0f;
    private FadeStatus _status = FadeStatus.None;
    private SpriteRenderer _splashSpriteRenderer;
    private string _result;

    void Awake()
    {
        Logger.Debug("showSplash == " + showSplash);
        if (showSplash)
        {
            _status = FadeStatus.None;
            // If the texture fails to load, the callback never runs, the state stays None, and the
            // splash does nothing.
            StartCoroutine(LoadSprite("logo1", (sprite) => {
                splashSprite.mainTexture = sprite;
                splashSprite.MakePixelPerfect();
                _alpha = 0.0f;
                _status = FadeStatus.FadeIn;
            }));    
        }

    }

    IEnumerator LoadSprite(string spriteName, Action<Texture2D> cb)
    {
        string assetPath = string.Format("{0}/{1}.png", Utils.StreamingAssetsPath, spriteName);
        WWW www = new WWW(assetPath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;

            if (cb != null) cb(tex);
        }
        // The request is disposed whether or not it failed.
        www.Dispose();
    }

    void Update()
    {
        if (!showSplash) {
            return;
        }
        switch (_status) {
        case FadeStatus.FadeIn:
                // Alpha changes by fadeSpeed per second, so a fadeSpeed of 2 fades in over about
                // half a second.
                _alpha += fadeSpeed * TimeMgr.deltaTime;
            if (_alpha > 1.0f) {
                _status = FadeStatus.FadeWaiting;
                    _timeFadingInFinished = TimeMgr.time;
                _alpha = 1.0f;
            }			
            break;
        case FadeStatus.FadeWaiting:
                // Without waitForInput, the fade-out starts waitTime seconds after the fade-in
                // ends. With waitForInput, it waits for any key.
                if (!waitForInput && TimeMgr.time >= _timeFadingInFinished + waitTime
                    || waitForInput && UnityEngine.Input.anyKey) {
                _status = FadeStatus.FadeOut;
            }
            break;
        case FadeStatus.FadeOut:
                _alpha -= fadeSpeed * TimeMgr.deltaTime;
            if (_alpha < 0.0f && sceneWaitLoad != string.Empty) {
                Application.LoadLevel(sceneWaitLoad);
                _status = FadeStatus.None;
            }
            break;
        }

        if (_status != FadeStatus.None) {
            Color c = splashSprite.color;
            c.a = _alpha;
            splashSprite.color = c;
        }
    }
}
