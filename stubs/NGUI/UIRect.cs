// Stand-in for NGUI's UIRect (the real NGUI is not available here): the base of widgets and
// panels, with the nearest UIRect above it in the hierarchy.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public UIRect parent
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                {
                    return rect;
                }
            }
            return null;
        }
    }
}
