using UnityEngine;

/// <summary>
/// Destroys its own GameObject after delayTime seconds.
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    public float delayTime;

    // Use this for initialization
    void Start()
    {
        // delayTime is read only here, so changing it after Start has no effect.
        Destroy(gameObject, delayTime);
    }

}
