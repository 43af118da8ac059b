using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads sounds, textures and prefabs (effects, characters, items, maps) by name. The callback
/// gets the asset itself; callers that want an instance make it (Utils.Instantiate or CachePools).
/// Resources keeps what it loaded, so the callers' cache flags need nothing more.
/// </summary>
public class AssetMgr : Singleton<AssetMgr>
{
    public string ResourceVersion = "0";

    /// <summary>
    /// Resources need no index here, so the callback runs at once; calling again is harmless.
    /// </summary>
    public void InitResourceCfg(Action onDone)
    {
        onDone();
    }

    public void LoadSound(string name, Action<AudioClip> onLoaded)
    {
        Load(name, onLoaded);
    }

    public void LoadTexture(string name, Action<Texture> onLoaded, bool cache = false)
    {
        Load<Texture2D>(name, onLoaded);
    }

    public void LoadEffect(string name, Action<GameObject> onLoaded, bool cache = false)
    {
        Load(name, onLoaded);
    }

    public void LoadCharacter(string name, Action<GameObject> onLoaded, bool cache = false)
    {
        Load(name, onLoaded);
    }

    public void LoadItem(string name, Action<GameObject> onLoaded)
    {
        Load(name, onLoaded);
    }

    public void LoadMap(string name, Action<GameObject> onLoaded)
    {
        Load(name, onLoaded);
    }

    private void Load<T>(string name, Action<T> onLoaded) where T : Object
    {
        T asset = Resources.Load<T>(name);
        if (onLoaded != null)
        {
            onLoaded(asset);
        }
    }
}
