using UnityEngine;

/// <summary>
/// go.Find(path) / go.Find&lt;T&gt;(path) / transform.Find&lt;T&gt;(path): relative lookups as Utils.Find does them.
/// </summary>
public static class GameObjectExtensions
{
    public static GameObject Find(this GameObject go, string path)
    {
        return Utils.Find(go, path);
    }

    public static T Find<T>(this GameObject go, string path) where T : Component
    {
        return Utils.Find<T>(go, path);
    }

    public static T Find<T>(this Transform t, string path) where T : Component
    {
        return Utils.Find<T>(t, path);
    }
}
