using UnityEngine;

/// <summary>
/// One stage of the run (terrain, rainbow bonus or boss): a set of piece controllers that lay the
/// track, and a root under LayerDefine.Items for the items spawned on it.
/// </summary>
public abstract class SceneController : MonoBehaviour
{
    public enum Types
    {
        None,
        Terrain,
        Rainbow,
        Boss,
    }

    public PieceController[] controllers;

    /// <summary>
    /// Parent of every item this stage spawns; it sits under LayerDefine.Items so AllItems, the
    /// magnet and the converters see them.
    /// </summary>
    public Transform dynamicObjectsTransform;

    private ConfigTerrainData m_terrain;
    private int m_numPieces;
    private int m_stageIdx;

    public abstract Types type { get; }

    public virtual bool isShow
    {
        set
        {
            gameObject.SetActive(value);
            dynamicObjectsTransform.gameObject.SetActive(value);
        }
    }

    protected virtual void Awake()
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].scene = this;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        ReleaseItems(dynamicObjectsTransform, false);
    }

    public int GetTrackNumByPos(Vector3 position)
    {
        PieceController pc = FindByPos(position);
        if (pc != null && pc.data.trackNum == 5)
        {
            return 5;
        }
        return 3;
    }

    /// <summary>
    /// The built piece whose z range holds the position, or null.
    /// </summary>
    public PieceController FindByPos(Vector3 pos)
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            PieceController pc = controllers[i];
            if (pc.data != null && pos.z >= pc.startPos.z && pos.z < pc.endPos.z)
            {
                return pc;
            }
        }
        return null;
    }

    /// <summary>
    /// The pieces come in turn from the terrain row's scenes: in a task the row is the dungeon's
    /// scene for this stage, otherwise the row named after the stage type.
    /// </summary>
    public ConfigPieceData NextPiece()
    {
        if (m_terrain == null)
        {
            KupaoModeTask task = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
            if (task != null)
            {
                m_terrain = ConfigTerrainDataMgr.Get(task.dungeonData.GetSceneByType(type));
            }
            else
            {
                m_terrain = ConfigTerrainDataMgr.Get(type.ToString());
            }
            if (m_terrain == null || m_terrain.scenes == null || m_terrain.scenes.Length == 0)
            {
                Logger.Error("No terrain pieces for scene {0}", type);
                m_terrain = null;
                return null;
            }
        }
        return ConfigPieceDataMgr.Get(m_terrain.scenes[m_numPieces++ % m_terrain.scenes.Length]);
    }

    /// <summary>
    /// Bonus and boss stages lay each of their pieces once, in order, from the origin. True once
    /// the player has run past the end of the last one.
    /// </summary>
    protected bool UpdateStage()
    {
        if (Player.Instance == null || controllers.Length == 0)
        {
            return false;
        }
        if (m_stageIdx == 0)
        {
            controllers[0].startPos = Vector3.zero;
            controllers[0].Create();
            m_stageIdx = 1;
        }
        if (m_stageIdx < controllers.Length && controllers[m_stageIdx - 1].isEnd)
        {
            controllers[m_stageIdx].startPos = controllers[m_stageIdx - 1].endPos;
            controllers[m_stageIdx].Create();
            m_stageIdx++;
        }
        PieceController last = controllers[m_stageIdx - 1];
        return m_stageIdx == controllers.Length && last.isEnd
            && Player.Instance.cachedTr.position.z >= last.endPos.z;
    }

    /// <summary>
    /// Releases the whole stage so the next visit lays it again from the origin.
    /// </summary>
    protected void ClearStage()
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].Clear();
        }
        ReleaseItems(dynamicObjectsTransform, true);
        m_stageIdx = 0;
        m_numPieces = 0;
    }

    /// <summary>
    /// Removes the items right under parent: all of them, or those far behind the player. Items
    /// thrown straight into the stage (not by a piece) are released from dynamicObjectsTransform.
    /// </summary>
    internal static void ReleaseItems(Transform parent, bool all)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Item item = parent.GetChild(i).GetComponent<Item>();
            if (item != null && (all || item.isFar))
            {
                item.Remove();
            }
        }
    }
}
