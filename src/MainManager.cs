/*
 * Caches one instantiated character per player id. LoadPlayer returns the cached object, or loads
 * the player's city_model through AssetMgr, instantiates it inactive, stores it and hands it to
 * the callback.
 */
using UnityEngine;
using System.Collections.Generic;

class MainManager : System.IDisposable
{
    Dictionary<int, GameObject> playerList = new Dictionary<int, GameObject>();

    private MainManager()
    {

    }

    public void LoadPlayer(int playerId, System.Action<GameObject> cb)
    {
        if (playerList.ContainsKey(playerId))
        {
            cb(playerList[playerId]);
            return;
        }

        var cfg = ConfigPlayerDataMgr.Get(playerId);
        var modeName = cfg.city_model;

        Singleton<AssetMgr>.Instance.LoadCharacter(modeName, (o) => {
            GameObject go = Utils.Instantiate(o);
            go.SetActive(false);
            playerList[playerId] = go;
            cb(go);
        }, false);
    }

    public void HideAllPlayer()
    {
        List<GameObject> golist = new List<GameObject>(playerList.Values);
        for (int i = 0; i < golist.Count; i++)
        {
            golist[i].SetActive(false);
        }
    }

    public void Dispose()
    {
        // Only the dictionary is cleared; the instantiated objects themselves are left in place.
        playerList.Clear();
    }
}
