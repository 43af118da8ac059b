/*
 * Finds the game's five cameras in the scene hierarchy once at start-up, gives each a fixed draw
 * depth and a culling mask for its own layer, and keeps them in a dictionary keyed by object name.
 * The read-only properties fetch cameras from that dictionary by the same names. The Set methods
 * pass fixed depth and projection choices for one camera into SetCamera, which writes the
 * projection, clip planes and local transform. Init must run before any property or Set method is
 * used.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraMgr : SingletonMonoBehaviour<CameraMgr> {
    /// <summary>
    /// Keys are the camera object names; filled only by Init.
    /// </summary>
    Dictionary<string, Camera> cameras_;

    protected override void Awake()
    {
        base.Awake();
        // Cameras are looked up once here, so the properties below read the dictionary and never
        // search the scene again.
        Init();
    }

    /// 模型摄像机
    public Camera ModelCamera
    {
        // The dictionary indexer throws KeyNotFoundException if Init stopped before adding this
        // camera.
        get { return cameras_["Camera_Model"]; }
    }

    /// UI摄像机
    public Camera UI_InnerCamera
    {
        get { return cameras_["Camera_UI_Inner"]; }
    }

    /// 中景模型摄像机
    public Camera Model_MidCamera
    {
        get { return cameras_["Camera_Model_Mid"]; }
    }

    /// UI摄像机
    public Camera UICamera
    {
        get { return cameras_["Camera_UI"]; }
    }

    /// OverlayUI摄像机
    public Camera OverlayUICamera
    {
        get { return cameras_["Camera_OverlayUI"]; }
    }

    /// <summary>
    /// 设置模型层摄像机参数
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="rot">Rot.</param>
    /// <param name="fov">Fov.</param>
    /// <param name="near">Near.</param>
    /// <param name="far">Far.</param>
    public void SetModelCamera(Vector3 pos, Vector3 rot, int fov, float near, float far)
    {
        // Configures the singleton instance's model camera as perspective at depth -4, the same
        // depth Init gives it.
        SetCamera(SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera, pos, rot, -4, near, far, false, fov);
    }


    /// <summary>
    /// 设置中景模型层摄像机参数
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="rot">Rot.</param>
    /// <param name="fov">Fov.</param>
    /// <param name="near">Near.</param>
    /// <param name="far">Far.</param>
    public void SetModel_MidCamera(Vector3 pos, Vector3 rot, int size, int fov, float near, float far)
    {
        // Perspective at depth -1, matching the depth Init assigns this camera.
        SetCamera(SingletonMonoBehaviour<CameraMgr>.Instance.Model_MidCamera, pos, rot, -1, near, far, false, fov, size);
    }

    /// <summary>
    /// 设置OverlayUI摄像机参数
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="rot">Rot.</param>
    /// <param name="fov">Fov.</param>
    /// <param name="near">Near.</param>
    /// <param name="far">Far.</param>
    public void SetOverlayUICamera(Vector3 pos, Vector3 rot, int fov, float near, float far)
    {
        // OverlayUI camera is set orthographic at depth 1, the highest of the five, so it draws
        // over everything else.
        SetCamera(SingletonMonoBehaviour<CameraMgr>.Instance.OverlayUICamera, pos, rot, 1, near, far, true);
    }

    /// <summary>
    /// 设置模型层摄像机参数到默认值
    /// </summary>
    public void SetDefaultModel_MidCamera()
    {
        // Restores the mid camera to the parent's origin with no rotation, orthographic, clipping
        // from -10 to 10, depth -1 and orthographic size 1.
        SetCamera(
            SingletonMonoBehaviour<CameraMgr>.Instance.Model_MidCamera,
            Vector3.zero, Vector3.zero, -1, -10f, 10f, true);
    }

    /// <summary>
    /// 设置摄像机参数
    /// </summary>
    /// <param name="cam">Cam.</param>
    /// <param name="pos">Position.</param>
    /// <param name="rot">Rot.</param>
    /// <param name="depth">Depth.</param>
    /// <param name="near">Near.</param>
    /// <param name="far">Far.</param>
    /// <param name="orthographic">If set to <c>true</c> orthographic.</param>
    /// <param name="size">Size.</param>
    public void SetCamera(Camera cam, Vector3 pos, Vector3 rot, int depth, float near = -10, float far = 10, bool orthographic = true, int fov = 0, int size = 1)
    {
        // Position and rotation are local to the camera's parent. Rotation is given as Euler
        // degrees, so (0, 90, 0) turns the camera 90 degrees about Y.
        cam.orthographic = orthographic;
        cam.transform.localPosition = pos;
        cam.transform.localRotation = Quaternion.Euler(rot);
        cam.nearClipPlane = near;
        cam.farClipPlane = far;
        cam.depth = depth;
        // The projection chosen above decides which setting applies: field of view for
        // perspective, orthographic size otherwise.
        if (!orthographic)
        {
            cam.fieldOfView = fov;
        }
        else
        {
            cam.orthographicSize = size;
        }
        cam.fieldOfView = fov;
    }


    private void Init()
    {
        Camera cam = null;
        string camName = null;
        cameras_ = new Dictionary<string, Camera>();

        // camName is set before each lookup, so if a GameException is thrown the log names the
        // camera being searched for. Cameras added before it stay in the dictionary and the later
        // ones are missing.
        try {
            camName = "Camera_Model";
            cam = Utils.Find<Camera>(string.Format("GameMgr/CameraMgr/{0}", camName));
            cam.depth = -4;
            cam.cullingMask = LayerDef.BitMask("Model");
            cameras_.Add(camName, cam);
            camName = "Camera_Model_Mid";
            cam = Utils.Find<Camera>(string.Format("GameMgr/CameraMgr/{0}", camName));
            cam.depth = -1;
            cam.cullingMask = LayerDef.BitMask("Model_Mid"); ;
            cameras_.Add(camName, cam);
            camName = "Camera_OverlayUI";
            cam = Utils.Find<Camera>(string.Format("GameMgr/CameraMgr/{0}", camName));
            cam.depth = 1;
            cam.cullingMask = LayerDef.BitMask("OverlayUI");
            cameras_.Add(camName, cam);
            camName = "Camera_UI_Inner";
            cam = Utils.Find<Camera>(string.Format("GUI/{0}", camName));
            // Cameras render in ascending depth: Model -4, UI_Inner -2, Model_Mid -1, UI 0,
            // OverlayUI 1.
            cam.depth = -2f;
            cam.cullingMask = LayerDef.BitMask("UI_Inner");
            cameras_.Add(camName, cam);
            camName = "Camera_UI";
            cam = Utils.Find<Camera>(string.Format("GUI/{0}", camName));
            cam.depth = 0f;
            cam.cullingMask = LayerDef.BitMask("UI");
            cameras_.Add(camName, cam);

        } catch (GameException ex) {
            Logger.Error("Init camera failed - camera={0}\nexception={1}\nstacktrace={2}\n",
                camName, ex.Message, ex.StackTrace);
        }
    }
}
