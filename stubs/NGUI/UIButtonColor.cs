// Stand-in for NGUI's UIButtonColor (the real NGUI is not available here): the colors a button
// gives the widget on its object; in the Normal state the widget shows defaultColor.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
    }

    public Color hover = Color.white;
    public Color pressed = Color.white;

    [SerializeField] protected Color mDefaultColor = Color.white;

    private bool m_init;
    private State m_state = State.Normal;

    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
            ApplyState();
        }
    }

    public State state
    {
        get { return m_state; }
        set
        {
            Init();
            m_state = value;
            ApplyState();
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected virtual void Awake()
    {
        Init();
    }

    // The default color starts as the widget's own color, as set on the object.
    protected virtual void OnInit()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            mDefaultColor = widget.color;
        }
    }

    protected virtual void ApplyState()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null && m_state == State.Normal)
        {
            widget.color = mDefaultColor;
        }
    }

    protected void Init()
    {
        if (!m_init)
        {
            m_init = true;
            OnInit();
        }
    }
}
