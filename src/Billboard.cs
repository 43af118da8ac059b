/*
 * Keeps the object turned with the camera: each frame its world rotation becomes the chosen
 * camera's rotation, or else the main camera's, times the local rotation captured in Start, so the
 * starting tilt is kept.
 */
using UnityEngine;

/// <summary>
/// 总是面向摄像机
/// </summary>
public class Billboard : MonoBehaviour
{
    public Camera camera;
    Quaternion direction = new Quaternion();

    // Use this for initialization
    void Start()
    {
        direction.x = transform.localRotation.x;
        direction.y = transform.localRotation.y;
        direction.z = transform.localRotation.z;
        direction.w = transform.localRotation.w;
    }

    // Update is called once per frame
    void Update()
    {
        Camera c = null;
        if (camera != null)
            c = camera;
        else
        {
            c = Camera.main;
            if (!c) return;
        }
        transform.rotation = c.transform.rotation * direction;
    }
}
