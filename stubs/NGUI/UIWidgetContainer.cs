// Stand-in for NGUI's UIWidgetContainer (the real NGUI is not available here): base of buttons,
// progress bars, grids and tables.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
