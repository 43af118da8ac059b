using UnityEngine;

/// <summary>
/// A part of a window built on one of its child objects: lookups are relative to it, and Open and
/// Close show and hide it.
/// </summary>
public class DialogBase : UIBase
{
    protected GameObject panel;

    public bool opened;

    public DialogBase(GameObject go)
    {
        panel = go;
    }

    public virtual void Open()
    {
        opened = true;
        panel.SetActive(true);
    }

    public virtual void Close()
    {
        opened = false;
        panel.SetActive(false);
    }

    protected virtual void Refresh()
    {
    }

    protected override GameObject Root
    {
        get { return panel; }
    }
}
