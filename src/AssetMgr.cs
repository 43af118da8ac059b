using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads sounds, textures and prefabs (effects, characters, items, maps) by name. The callback
/// gets the asset itself; callers that want an instance make it (Utils.Instantiate or CachePools).
/// </summary>
public class AssetMgr : Singleton<AssetMgr>
{
    public string ResourceVersion = "0";

    private Dictionary<string, Object> m_cache = new Dictionary<string, Object>();

    /// <summary>
    /// Resources need no index here, so the callback runs at once; calling again is harmless.
    /// </summary>
    public void InitResourceCfg(Action onDone)
    {
        if (onDone != null)
        {
            onDone();
        }
    }

    public void LoadSound(string name, Action<AudioClip> onLoaded)
    {
        Load(name, true, onLoaded);
    }

    public void LoadTexture(string name, Action<Texture> onLoaded, bool cache = false)
    {
        Load<Texture2D>(name, cache, onLoaded);
    }

    public void LoadEffect(string name, Action<GameObject> onLoaded, bool cache = false)
    {
        Load(name, cache, onLoaded);
    }

    public void LoadCharacter(string name, Action<GameObject> onLoaded, bool cache = false)
    {
        Load(name, cache, onLoaded);
    }

    public void LoadItem(string name, Action<GameObject> onLoaded)
    {
        Load(name, true, onLoaded);
    }

    public void LoadMap(string name, Action<GameObject> onLoaded)
    {
        Load(name, false, onLoaded);
    }

    private void Load<T>(string name, bool cache, Action<T> onLoaded) where T : Object
    {
        Object asset;
        string key = typeof(T).Name + "/" + name;
        if (!m_cache.TryGetValue(key, out asset))
        {
            asset = Resources.Load<T>(name);
            if (asset == null)
            {
                Logger.Error("Load asset failed - {0}", name);
            }
            else if (cache)
            {
                m_cache.Add(key, asset);
            }
        }
        if (onLoaded != null)
        {
            onLoaded((T)asset);
        }
    }
}
