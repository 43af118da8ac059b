using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One slot of a stage's track. Create builds the next piece of the stage at startPos: its model
/// and the map objects of its group in one of its schemes. What falls far behind the player is
/// released again, and the slot is empty once everything is.
/// </summary>
public class PieceController : MonoBehaviour
{
    /// <summary>
    /// The next piece is built once the end of this one comes within this distance.
    /// </summary>
    private const float ViewDistance = 200f;

    public Vector3 startPos;
    public Vector3 endPos;

    [HideInInspector] public SceneController scene;

    private Piece m_piece;
    private Transform m_items;
    private bool m_loading;
    private bool m_built;

    /// <summary>
    /// The built piece, null while the slot is empty.
    /// </summary>
    public Piece data
    {
        get { return m_piece; }
    }

    public bool isEnd
    {
        get { return m_built && Player.Instance != null && Player.Instance.cachedTr.position.z >= endPos.z - ViewDistance; }
    }

    public bool isEmpty
    {
        get { return !m_loading && m_piece == null && (m_items == null || m_items.childCount == 0); }
    }

    public void Create()
    {
        endPos = startPos;
        m_built = false;
        ConfigPieceData cpd = scene.NextPiece();
        if (cpd == null)
        {
            m_built = true;
            return;
        }
        Logger.Debug("Create piece {0} at {1}", cpd.id, startPos.z);
        m_loading = true;
        Singleton<AssetMgr>.Instance.LoadMap(cpd.model, delegate(GameObject prefab)
        {
            GameObject go = Singleton<CachePools>.Instance.Alloc(prefab, transform);
            go.transform.position = startPos;
            m_piece = go.GetComponent<Piece>();
            if (m_piece == null)
            {
                m_piece = go.AddComponent<Piece>();
            }
            m_piece.Init();
            endPos = startPos + Vector3.forward * m_piece.length;
            m_loading = false;
            m_built = true;
        });

        if (m_items == null)
        {
            m_items = new GameObject(name).transform;
            m_items.parent = scene.dynamicObjectsTransform;
        }
        // Map objects are placed relative to the start of their piece.
        m_items.position = startPos;
        int scheme = cpd.scheme[Utils.Rnd(0, cpd.scheme.Length)];
        List<ConfigMapObjectData> cmods;
        if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            cmods = ConfigMapObjectDungeonDataMgr.GetMapObjectDataList(cpd.group, scheme);
        }
        else
        {
            cmods = ConfigMapObjectDataMgr.GetMapObjectDataList(cpd.group, scheme);
        }
        for (int i = 0; i < cmods.Count; i++)
        {
            Item.Create(cmods[i], m_items);
        }
    }

    /// <summary>
    /// Releases the piece and all its items at once.
    /// </summary>
    public void Clear()
    {
        Release(true);
        m_built = false;
        endPos = startPos;
    }

    private void Update()
    {
        Release(false);
    }

    private void Release(bool all)
    {
        if (m_piece != null && (all || m_piece.isFar))
        {
            Singleton<CachePools>.Instance.Free(m_piece.gameObject);
            m_piece = null;
        }
        if (m_items != null)
        {
            SceneController.ReleaseItems(m_items, all);
        }
    }
}
