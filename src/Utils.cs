using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Shared helpers: lookups by path, clones, random numbers, time and UI odds and ends.
/// </summary>
public static class Utils
{
    public delegate void VoidHandle();

    public enum FormatTimeFlags
    {
        All,
    }

    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static string StreamingAssetsPath
    {
        get { return Path.Combine(Engine.AssetsPath, "StreamingAssets"); }
    }

    /// <summary>
    /// Seconds since the Unix epoch by the game clock (server time once synchronized).
    /// </summary>
    public static int UnixNowTicksInSecond()
    {
        return (int)Singleton<Clock>.Instance.seconds;
    }

    /// <summary>
    /// "hh:mm:ss", for example 3725 gives "01:02:05".
    /// </summary>
    public static string FormatTime(int seconds, FormatTimeFlags flags)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    // One byte for an ASCII character and two for any other.
    public static int GetByteCount(string text)
    {
        return text.Length + text.Count(c => c > 127);
    }

    public static bool IsNullOrWhiteSpace(string text)
    {
        return string.IsNullOrWhiteSpace(text);
    }

    /// <summary>
    /// An int from min up to but not including max.
    /// </summary>
    public static int Rnd(int min, int max)
    {
        return Random.Range(min, max);
    }

    public static float Rnd(float min, float max)
    {
        return Random.Range(min, max);
    }

    public static bool RndBool()
    {
        return Random.Range(0, 2) == 1;
    }

    public static float ToDegree(float radian)
    {
        return radian * 180f / Mathf.PI;
    }

    /// <summary>
    /// The object at a full path from a scene root, such as "GUI/AnchorCenter".
    /// </summary>
    public static GameObject Find(string path)
    {
        int slash = path.IndexOf('/');
        GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
        Transform t = null;
        if (root != null)
        {
            t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
        }
        if (t == null)
        {
            throw new GameException("Object not found: " + path);
        }
        return t.gameObject;
    }

    public static T Find<T>(string path) where T : Component
    {
        T component = Find(path).GetComponent<T>();
        if (component == null)
        {
            throw new GameException(typeof(T).Name + " not found at " + path);
        }
        return component;
    }

    /// <summary>
    /// A child by relative path, inactive ones included; null when absent.
    /// </summary>
    public static GameObject Find(GameObject parent, string path)
    {
        Transform t = parent.transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    public static GameObject Find(Transform parent, string path)
    {
        return Find(parent.gameObject, path);
    }

    public static T Find<T>(GameObject parent, string path) where T : Component
    {
        GameObject go = Find(parent, path);
        return go == null ? null : go.GetComponent<T>();
    }

    public static T Find<T>(Transform parent, string path) where T : Component
    {
        return Find<T>(parent.gameObject, path);
    }

    public static T FindComponentInThisOrChildren<T>(Transform transform) where T : Component
    {
        T component = transform.GetComponent<T>();
        return component != null ? component : transform.GetComponentInChildren<T>();
    }

    /// <summary>
    /// The clone keeps the original's name, which CachePools uses as the pool key, and its local
    /// position, rotation and scale under the new parent.
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent = null) where T : Object
    {
        T clone = Object.Instantiate(original);
        clone.name = original.name;
        Transform from = TransformOf(original);
        Transform to = TransformOf(clone);
        if (parent != null && to != null)
        {
            to.parent = parent;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
        }
        return clone;
    }

    private static Transform TransformOf(Object obj)
    {
        GameObject go = obj as GameObject;
        if (go != null)
        {
            return go.transform;
        }
        Component component = obj as Component;
        return component != null ? component.transform : null;
    }

    public static void SafeDestroy(ref GameObject go)
    {
        if (go != null)
        {
            Object.Destroy(go);
        }
        go = null;
    }

    /// <summary>
    /// Restarts an effect by re-enabling it, or hides it.
    /// </summary>
    public static void PlayEffect(GameObject effect, bool play = true)
    {
        if (effect == null)
        {
            return;
        }
        effect.SetActive(false);
        if (play)
        {
            effect.SetActive(true);
        }
    }

    /// <summary>
    /// Gives a pooled object back to CachePools after delay seconds of game time.
    /// </summary>
    public static void BindAutoFreePools(GameObject go, float delay, Action onFree = null)
    {
        Framework.Instance.StartCoroutine(AutoFree(go, delay, onFree));
    }

    private static IEnumerator AutoFree(GameObject go, float delay, Action onFree)
    {
        yield return new WaitForSeconds(delay);
        Singleton<CachePools>.Instance.Free(go);
        if (onFree != null)
        {
            onFree();
        }
    }

    /// <summary>
    /// Puts every NGUI panel under go on a layer: depth = layer * DepthOffset plus the panel's own
    /// order within the layer.
    /// </summary>
    public static void SetNGUIPanelDepth(GameObject go, int layer)
    {
        foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>())
        {
            panel.depth = layer * WindowDef.DepthOffset + panel.depth % WindowDef.DepthOffset;
        }
    }

    public static void SetUITexture(UITexture tex, string textureName, bool makePixelPerfect = true)
    {
        Singleton<AssetMgr>.Instance.LoadTexture(textureName, delegate(Texture t)
        {
            tex.mainTexture = t;
            if (makePixelPerfect)
            {
                tex.MakePixelPerfect();
            }
        });
    }

    /// <summary>
    /// Fog only changes how the scene is drawn, and nothing is drawn here, so there is nothing to
    /// set.
    /// </summary>
    public static void SetFogData(bool enable, ConfigFogData data)
    {
    }

    /// <summary>
    /// Mouse position in pixels to -1..1 across the screen on each axis.
    /// </summary>
    public static Vector3 ScreenPositionNormalized(Vector3 mousePosition)
    {
        return new Vector3(mousePosition.x / Screen.width * 2f - 1f, mousePosition.y / Screen.height * 2f - 1f, 0f);
    }

    /// <summary>
    /// A track position to the -1..1 screen range: the inverse of the x * 5, y * 3 mapping that
    /// Player uses for touches.
    /// </summary>
    public static Vector3 WorldToNGUI(Vector3 worldPos)
    {
        return new Vector3(worldPos.x / 5f, worldPos.y / 3f, 0f);
    }

    public static void CreateHUDText(Vector3 worldPos, int value, Color color, float scale = 1f)
    {
        CreateHUDTextNGUI(WorldToNGUI(worldPos), value, color, 0);
    }

    /// <summary>
    /// A floating number on the UI root that disappears after a second.
    /// </summary>
    public static void CreateHUDTextNGUI(Vector3 position, int value, Color color, int style)
    {
        GameObject go = new GameObject("HUDText");
        go.transform.parent = Find("GUI").transform;
        go.transform.position = position;
        UILabel label = go.AddComponent<UILabel>();
        label.text = value.ToString();
        label.color = color;
        Object.Destroy(go, 1f);
    }
}
