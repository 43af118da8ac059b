using UnityEngine;

/// <summary>
/// A part of a window built on one of its child objects: lookups are relative to it, and Open and
/// Close show and hide it.
/// </summary>
public class DialogBase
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

    public GameObject Find(string path)
    {
        return Utils.Find(panel, path);
    }

    public T Find<T>(string path) where T : Component
    {
        return Utils.Find<T>(panel, path);
    }

    public UIEventListener Register(string path)
    {
        return UIEventListener.Get(Find(path));
    }

    public UIEventListener Register(GameObject go)
    {
        return UIEventListener.Get(go);
    }
}
