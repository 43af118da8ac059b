// Stand-in for NGUI's UIDrawCall (the real NGUI is not available here): only its render queue.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public int renderQueue;
}
