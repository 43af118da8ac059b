/*
 * Shows frame timing on InfoLabel: Update counts frames and, once more than _updateInterval
 * seconds of real time have passed, writes the average milliseconds per frame and frames per
 * second, then restarts the count. It disables itself in Start if there is no label.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    public UILabel InfoLabel;

    public static FPS Instance;
    float _lastInterval;
    int _frames = 0;
    float _updateInterval = 1;

    public void Show(bool show)
    {
        InfoLabel.enabled = show;
        this.enabled = show;
    }

    void Start()
    {
        if (InfoLabel == null)
        {
            this.enabled = false;
            return;
        }
        _lastInterval = Time.realtimeSinceStartup;
        _frames = 0;
    }

    void Update()
    {
        ++_frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > _lastInterval + _updateInterval)
        {
            float fps = _frames / (timeNow - _lastInterval);
            // Max avoids dividing by zero.
            float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
            InfoLabel.text = string.Format("{0:f1}ms {1:f2}FPS", ms, fps);
            _frames = 0;
            _lastInterval = timeNow;
        }
    }
}
