// Stand-in for NGUI's UICamera (the real NGUI is not available here): delivers the host's taps.
// Click(go) is a tap: press down, press up, then click, each sent to every MonoBehaviour on the
// object (OnPress(bool), OnClick), which reaches UIEventListener and the game's own receivers.
// Like a real tap, it reaches only an active object whose collider, if any, is enabled.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private static GameObject s_pressed;

    // True while the pointer is held down on a UI object (there is no screen layout to hit-test,
    // so the position does not matter).
    public static bool Raycast(Vector3 inPos)
    {
        return s_pressed != null;
    }

    public static void Click(GameObject go)
    {
        if (!Reachable(go))
        {
            return;
        }
        Press(go, true);
        Press(go, false);
        if (Reachable(go))
        {
            go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    // A release reaches the object even if its collider was turned off while it was held.
    public static void Press(GameObject go, bool pressed)
    {
        if (pressed ? !Reachable(go) : (go == null || !go.activeInHierarchy))
        {
            return;
        }
        s_pressed = pressed ? go : null;
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }

    private static bool Reachable(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        return col == null || col.enabled;
    }
}
