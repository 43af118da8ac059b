/*
 * Starts an asynchronous level load, then Update, called once per frame, turns its progress into a
 * percentage for the caller's callback. When the load finishes, Update records the scene name,
 * reports 100 and raises the event. Only one load is tracked: a new LoadScene replaces the pending
 * operation and callback.
 */
using System;
using UnityEngine;

/// <summary>
/// Loads scenes over several frames. Progress goes to the caller as 0..100; when the load ends,
/// on_scene_loaded_event is raised with the scene's name.
/// </summary>
public class SceneMgr : Singleton<SceneMgr>
{
    public event Action<string> on_scene_loaded_event;

    public string CurrentSceneName = SceneDef.Start;

    private AsyncOperation m_loading;
    private string m_loadingName;
    private Action<int> m_onProgress;

    public void LoadScene(string sceneName, Action<int> onProgress = null)
    {
        Logger.Debug("LoadScene {0}", sceneName);
        m_loadingName = sceneName;
        m_onProgress = onProgress;
        m_loading = Application.LoadLevelAsync(sceneName);
        Report(0);
    }

    public void Update()
    {
        if (m_loading == null)
        {
            return;
        }
        if (!m_loading.isDone)
        {
            // Progress runs 0..1 and the cast truncates it, so 0.456 reports 45.
            Report((int)(m_loading.progress * 100));
            return;
        }
        // This is cleared before the event is raised, so a handler that starts another load keeps
        // it.
        m_loading = null;
        CurrentSceneName = m_loadingName;
        Report(100);
        if (on_scene_loaded_event != null)
        {
            on_scene_loaded_event(m_loadingName);
        }
    }

    private void Report(int progress)
    {
        if (m_onProgress != null)
        {
            m_onProgress(progress);
        }
    }
}
