/*
 * Drives a camera that follows a target, using per-state settings fetched from ConfigCameraDataMgr
 * by state name. ChangeState, PushState and PopState keep a stack of state names, and each applies
 * the chosen config through ChangeStateInternal. That method resets a transition timer and sets
 * per-value speeds. LateUpdate then blends FOV, position offset and look-at offset toward the
 * config's first keyframe. Once the transition ends it follows the Bezier paths. The offsets are
 * expressed in the target's rotated frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
    public class StateDef
    {
        public const string Normal      = "Normal";
        public const string Propeller   = "Propeller";
        public const string Jump        = "Jump";
        public const string Appear      = "Appear";
        public const string Impact      = "Impact";
        public const string ToInvert    = "ToInvert";
        public const string ToNormal    = "ToNormal";
        public const string BossAttack  = "BossAttack";
        public const string Reward      = "Reward";
        public const string Overtake    = "Overtake";
        public const string PT_Skill    = "PT_Skill";
        public const string Win         = "Win";
    }
    public enum Types
    {
        Normal,
    }
    public struct TargetTransform
    {
        public Vector3      position;
        public Quaternion   rotation;

        public TargetTransform(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }
    }
    /// <summary>
    /// Pairs a blended value with its blend speed in units per second; a speed of zero means the
    /// value was snapped.
    /// </summary>
    private struct MotionParms<T>
    {
        public T        val;
        public float    time;
    }

    public static CameraController Instance;

    public  Transform               cachedTr;
    public  Transform               target;

    private Camera                  _camera;
    private bool                    _paused;
    private ConfigCameraData        _data;
    /// <summary>
    /// Seconds since the last state change, clamped to the config's transition length in
    /// LateUpdate.
    /// </summary>
    private float                   _transitionTime;        // 切换状态过渡时间
    /// <summary>
    /// Stack of state names, with the active state last; the top entry is what PopState reapplies.
    /// </summary>
    private List<string>            _stateInfos = new List<string>();       // 栈状态信息
    private TargetTransform         _targetTransform;       // 目标上一帧的节点
    private float                   _shake;                 // 抖动系数

    private MotionParms<float>      _fov = new MotionParms<float>();
    private MotionParms<Vector3>    _position = new MotionParms<Vector3>();
    private MotionParms<Vector3>    _lookat = new MotionParms<Vector3>();
    private BezierAnimator          _posPather = new BezierAnimator();      // 移动轨迹
    private BezierAnimator          _lookatPather = new BezierAnimator();   // 移动轨迹

    public ConfigCameraData stateData
    {
        get { return _data; }
    }

    public TargetTransform targetTransform
    {
        set { _targetTransform = value; }
        get { return _targetTransform; }
    }

    public Camera camera
    {
        get { return _camera; }
    }

    public float shake
    {
        set { _shake = value; }
        get { return _shake; }
    }

    public void SetPause(bool pause)
    {
        _paused = pause;
    }

    private void OnDrawGizmos()
    {
        if (Instance == null)
            return;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(_targetTransform.position, 1);
    }

    void Awake()
    {
        Instance = this;

        cachedTr    = transform;
        _camera     = GetComponentInChildren<Camera>();
        _camera.depth = -4;
        _camera.cullingMask = LayerDef.BitMask("Model", "Floor");
    }

    void Start()
    {
    }

    /// <summary>
    /// Nothing runs until a state has been applied, so _data is set.
    /// </summary>
    void LateUpdate()
    {
        // 只能放在LateUpdate，否则骨骼动画在编译模式下会出现抖动
        if (_data == null || Time.timeScale == 0 || _paused)
            return;

        SetupTargetTransform(false);

        _transitionTime += Time.deltaTime;
        _transitionTime = Mathf.Min(_transitionTime, _data.transition);
        // Each speed was set to distance divided by transition, so every value arrives as the
        // timer reaches transition. For example, FOV 60 to 40 over 0.5 s moves 40 per second. With
        // a transition of 0 the clamp keeps the timer at 0, and the path branch runs at once.
        if (_transitionTime < _data.transition)
        {
            _fov.val = Mathf.MoveTowards(_fov.val, _data.fov, Time.deltaTime * _fov.time);
            _position.val = Vector3.MoveTowards(_position.val, _data.pos_v3s[0], Time.deltaTime * _position.time);
            _lookat.val = Vector3.MoveTowards(_lookat.val, _data.lookat_v3s[0], Time.deltaTime * _lookat.time);
        }
        else
        {
            // After the transition, each flagged motion reads its offset from its Bezier animator
            // each frame; unflagged offsets stay at the first keyframe.
            if ((_data.motion & ConfigCameraData.Motion.Position) != 0)
            {
                _posPather.Update();
                _position.val = _posPather.deltaPosition;
            }
            if ((_data.motion & ConfigCameraData.Motion.Lookat) != 0)
            {
                _lookatPather.Update();
                _lookat.val = _lookatPather.deltaPosition;
            }
        }

        // 摄像机FOV是直接赋值的，为了平滑需要手动写插值
        _camera.fieldOfView = _fov.val;

        // Only type Normal moves the transform; for any other type the camera keeps its last
        // placement.
        if (_data.type == (int)Types.Normal)
        {
            Vector3 shake = Vector3.zero;
            if (_shake != 0)
            {
                // A new random offset is drawn every frame, scaled by _shake, and added to both
                // the position and the look-at point.
                shake = UnityEngine.Random.insideUnitSphere * _shake;
            }

            // LookAt受到相机Rotation影响，所以需要在设置Position和Roation之后调用
            cachedTr.position = _targetTransform.position + _targetTransform.rotation * _position.val + shake;
            cachedTr.LookAt(_targetTransform.position + _targetTransform.rotation * _lookat.val + shake);
        }
    }

    /// <summary>
    /// Builds the followed point from the target. X is scaled by 0.6, and Z is copied as is. Height
    /// eases toward the target's height at 10 units per second. Rotation is copied directly.
    /// </summary>
    void SetupTargetTransform(bool clearIfTargetNull)
    {
        if (target != null)
        {
            float height = target.position.y;
            // When the target is the player's own transform, the player's curY is used instead of
            // the transform's y.
            if (Player.Instance != null && Player.Instance.cachedTr == target)
            {
                height = Player.Instance.curY;
            }
            height = Mathf.MoveTowards(_targetTransform.position.y, height, Time.deltaTime * 10);

            _targetTransform.position = new Vector3(target.position.x * 0.6f, height, target.position.z);
            _targetTransform.rotation = target.rotation;
        }
        else if (clearIfTargetNull)
        {
            _targetTransform.position = Vector3.zero;
            _targetTransform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Replaces the top of the stack rather than growing it; on an empty stack it adds the first
    /// entry. A failed config lookup leaves the stack untouched.
    /// </summary>
    public void ChangeState(string state, bool rightNow = false)
    {
        if (ChangeStateInternal(state, rightNow))
        {
            if (_stateInfos.Count > 0)
            {
                _stateInfos[_stateInfos.Count - 1] = state;
            }
            else
            {
                _stateInfos.Add(state);
            }
        }
    }

    /// <summary>
    /// Adds a state on top so a later PopState can return to the one below.
    /// </summary>
    public void PushState(string state, bool rightNow = false)
    {
        if (ChangeStateInternal(state, rightNow))
            _stateInfos.Add(state);
    }

    /// <summary>
    /// With a name, removes the most recent matching entry, even if it is not on top. If there is
    /// no match, it returns with nothing changed. Without a name, it removes the top.
    /// </summary>
    public void PopState(string state = "")
    {
        if (!String.IsNullOrEmpty(state))
        {
            int index = _stateInfos.FindLastIndex((s) => { return s == state; });
            if (index < 0)
                return;

            _stateInfos.RemoveAt(index);
        }
        else
        {
            if (_stateInfos.Count > 0)
                _stateInfos.RemoveAt(_stateInfos.Count - 1);
        }

        if (_stateInfos.Count <= 0)
        {
            Logger.Error("Camera State stack is empty");
            return;
        }

        // Reapplies the new top with a blended transition. A mismatch afterwards means the config
        // lookup failed and the previous config stayed active.
        ChangeStateInternal(_stateInfos[_stateInfos.Count - 1]);
        if (_stateInfos[_stateInfos.Count - 1] != _data.name)
        {
            Logger.Error("Pop state '{0}' error, top state '{1}', current state '{2}'", state, _stateInfos[_stateInfos.Count - 1], _data.name);
        }
    }

    /// <summary>
    /// Empties only the name stack; the current config and camera keep running.
    /// </summary>
    public void ClearState()
    {
        _stateInfos.Clear();
    }

    /// <summary>
    /// Looks up the config and, when found, makes it current. It arms the paths for the flagged
    /// motions and either snaps or sets blend speeds. It returns false, changing nothing, when the
    /// lookup fails.
    /// </summary>
    bool ChangeStateInternal(string state, bool rightNow = false)
    {
        ConfigCameraData cfg = ConfigCameraDataMgr.Get(state);
        if (cfg == null)
        {
            Logger.Error("ConfigCameraData is null by {0}", state);
            return false;
        }

        _data = cfg;

        // 摄像机的轨迹
        if ((_data.motion & ConfigCameraData.Motion.Position) != 0)
            _posPather.SetParms(_data.pos_v3s, _data.duration);
        if ((_data.motion & ConfigCameraData.Motion.Lookat) != 0)
            _lookatPather.SetParms(_data.lookat_v3s, _data.duration);

        _transitionTime     = 0;
        // Snapping also resets the target point so the camera lands correctly on this same frame.
        if (rightNow || _data.transition == 0)
        {
            SetupTargetTransform(true);

            _fov.val = cfg.fov;
            _fov.time = 0;

            _position.val = cfg.pos_v3s[0];
            _position.time = 0;

            _lookat.val = cfg.lookat_v3s[0];
            _lookat.time = 0;
        }
        else
        {
            // Speed equals the remaining distance divided by the transition seconds, so each value
            // finishes at the same moment.
            _fov.time       = Mathf.Abs(_data.fov - _fov.val) / _data.transition;
            _position.time  = (_data.pos_v3s[0] - _position.val).magnitude / _data.transition;
            _lookat.time    = (_data.lookat_v3s[0] - _lookat.val).magnitude / _data.transition;
        }

        return true;
    }
}
