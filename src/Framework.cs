using System.Collections;
using UnityEngine;

/// <summary>
/// Owns the per-frame tick of the game's managers and a hidden object that runs coroutines for
/// code that is not a component (windows, game modes).
/// </summary>
public class Framework
{
    public static Framework Instance;

    private class CoroutineRunner : MonoBehaviour
    {
    }

    private CoroutineRunner m_runner;

    public void Initialize()
    {
        Instance = this;
        GameObject go = new GameObject("Framework");
        go.hideFlags = HideFlags.HideInHierarchy;
        Object.DontDestroyOnLoad(go);
        m_runner = go.AddComponent<CoroutineRunner>();
        Logger.Debug("Framework initialized");
    }

    public void Update()
    {
        Singleton<SceneMgr>.Instance.Update();
        Singleton<InputMgr>.Instance.Update();
        Singleton<HttpSession>.Instance.Update();
        Scheduler.Update();
        Singleton<GameStateMgr>.Instance.Update();
        Singleton<WindowManager>.Instance.Update();
    }

    public void Dispose()
    {
        if (m_runner != null)
        {
            Object.Destroy(m_runner.gameObject);
        }
        m_runner = null;
    }

    public void StartCoroutine(IEnumerator routine)
    {
        m_runner.StartCoroutine(routine);
    }

    /// <summary>
    /// A runner of its own under the hidden object, whose coroutines stop when its owner destroys it.
    /// </summary>
    public MonoBehaviour NewCoroutineRunner(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = m_runner.transform;
        return go.AddComponent<CoroutineRunner>();
    }

    /// <summary>
    /// True until the player's first sign-in round is marked (SignData.Login_First_Flag).
    /// </summary>
    public bool FirstLogin()
    {
        return GameData.signData.Login_First_Flag == 0;
    }
}
