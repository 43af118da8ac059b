using UnityEngine;

/// <summary>
/// A terrain chunk (the root of a piece model): its length along z, the skybox and the number of
/// lanes that go with it, and the items baked into the model.
/// </summary>
public class Piece : MonoBehaviour
{
    /// <summary>
    /// In the boss stage chunks are kept five times as far behind the player.
    /// </summary>
    public static bool VeryFar;

    public float length = 200f;
    public string skybox = "skybox_day";
    public int trackNum = 3;

    private Item[] m_items;

    public bool isFar
    {
        get
        {
            float range = VeryFar ? 30f * 5 : 30f;
            return Player.Instance != null && Player.Instance.cachedTr.position.z > transform.position.z + length + range;
        }
    }

    private void Awake()
    {
        m_items = GetComponentsInChildren<Item>();
    }

    /// <summary>
    /// Brings back the baked items that an earlier use of this (pooled) chunk picked up.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < m_items.Length; i++)
        {
            m_items[i].gameObject.SetActive(true);
            m_items[i].isIntegrated = true;
            m_items[i].Init();
        }
    }
}
