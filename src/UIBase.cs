using UnityEngine;

/// <summary>
/// Lookups and click hooks relative to a root object: a window's prefab instance or a dialog's panel.
/// </summary>
public abstract class UIBase
{
    protected abstract GameObject Root { get; }

    public GameObject Find(string path)
    {
        return Utils.Find(Root, path);
    }

    public T Find<T>(string path) where T : Component
    {
        return Utils.Find<T>(Root, path);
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
