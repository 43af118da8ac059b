using System.Collections;
using UnityEngine;

/// <summary>
/// A window: its prefab instance under the GUI root, its layer, and the calls it gets. The first
/// Open loads the prefab named by Bundle and runs OnStart once; every Open then runs
/// OnActive(true), every Close OnActive(false). OnUpdate runs each frame while open; OnDestroy
/// when WindowManager releases the window, after which a new instance takes its place.
/// </summary>
public abstract class WindowBase : UIBase
{
    protected GameObject m_wnd;
    private WindowDef.LayerType m_layer;
    private bool m_activating;
    private MonoBehaviour m_runner;

    protected WindowBase(WindowDef.LayerType layer)
    {
        m_layer = layer;
        Singleton<WindowManager>.Instance.Add(this);
    }

    public abstract string Bundle { get; }

    public bool IsOpened { get; private set; }

    public GameObject Wnd
    {
        get { return m_wnd; }
    }

    protected override GameObject Root
    {
        get { return m_wnd; }
    }

    // An Open made from inside this window's own OnActive(true) (GiftBagWindow does so) does not
    // run OnActive again.
    public virtual void Open()
    {
        if (m_wnd == null)
        {
            Load();
        }
        m_wnd.SetActive(true);
        IsOpened = true;
        Singleton<WindowManager>.Instance.SetOpened(this, true);
        if (m_activating)
        {
            return;
        }
        m_activating = true;
        try
        {
            OnActive(true);
        }
        finally
        {
            m_activating = false;
        }
    }

    public virtual void Close()
    {
        if (!IsOpened)
        {
            return;
        }
        IsOpened = false;
        Singleton<WindowManager>.Instance.SetOpened(this, false);
        OnActive(false);
        if (m_wnd != null)
        {
            m_wnd.SetActive(false);
        }
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnActive(bool active)
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    // On the window's own runner, not on m_wnd: a coroutine goes on while the window is closed
    // (GuideWindow starts one after its Close) and stops when the window is released.
    public void StartCoroutine(IEnumerator routine)
    {
        if (m_runner == null)
        {
            m_runner = Framework.Instance.NewCoroutineRunner(Bundle);
        }
        m_runner.StartCoroutine(routine);
    }

    /// <summary>
    /// Layer n puts the window's panels at depth n * DepthOffset and its root at z n * LayerOffset.
    /// </summary>
    private void Load()
    {
        GameObject prefab = Resources.Load<GameObject>(Bundle);
        m_wnd = Utils.Instantiate(prefab, Utils.Find(WindowDef.AnchorCenter).transform);
        Vector3 position = m_wnd.transform.localPosition;
        m_wnd.transform.localPosition = new Vector3(position.x, position.y, (int)m_layer * WindowDef.LayerOffset);
        Utils.SetNGUIPanelDepth(m_wnd, (int)m_layer);
        OnStart();
    }

    internal void Tick()
    {
        OnUpdate();
    }

    internal void Release()
    {
        IsOpened = false;
        OnDestroy();
        if (m_wnd != null)
        {
            Object.Destroy(m_wnd);
        }
        m_wnd = null;
        if (m_runner != null)
        {
            m_runner.StopAllCoroutines();
            Object.Destroy(m_runner.gameObject);
        }
        ClearInstance();
    }

    protected abstract void ClearInstance();
}
