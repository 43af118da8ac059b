// Stand-in for NGUI's UIButtonColor (the real NGUI is not available here): the colors a button
// gives the widget on its object; in the Normal state (the only one here) the widget shows
// defaultColor, which starts as the widget's own color.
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

    public Color defaultColor
    {
        set
        {
            Init();
            mDefaultColor = value;
            ApplyState();
        }
    }

    public State state
    {
        set
        {
            Init();
            ApplyState();
        }
    }

    protected virtual void Awake()
    {
        Init();
    }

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
        if (widget != null)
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
