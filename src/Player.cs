/*
 * Drives the runner character in a lane-based runner game. Each Update, unless paused, turns held
 * left or right input into lane changes, picks an animator state, and moves the body: forward and
 * sideways while running, along a jump-pad Bézier curve, or down to the floor once dead. It then
 * resizes the box collider and applies scale, rotation, footstep effects, camera shake and the
 * shadow. Setting baseId loads the config and player info that Update, bounds and isDead read, so
 * it must come first. Buffs and skills live in lists updated every frame, and in infinite mode the
 * frame also adds distance or score and drains hp.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
  #region consts

  /// <summary>
  /// Full state paths passed to Animator.Play and AnimatorStateInfo.IsName; Die and Die2 name the
  /// same state, and Stunt and Turn point at states with other names.
  /// </summary>
  public class AnimDef {
	public const string Null = "Base Layer.null";
	public const string Idle = "Base Layer.idle";
	public const string Run = "Base Layer.run";
	public const string Left = "Base Layer.left";
	public const string Right = "Base Layer.right";
	public const string LeftHit = "Base Layer.left_hit";
	public const string RightHit = "Base Layer.right_hit";
	public const string Jump = "Base Layer.jump";
	public const string Roll = "Base Layer.roll";
	public const string Drop = "Base Layer.drop";
	public const string Hit = "Base Layer.hit";
	public const string Die = "Base Layer.die";
	public const string Die2 = "Base Layer.die";
	public const string Stunt = "Base Layer.toss";
	public const string Turn = "Base Layer.slipping";
	public const string Spray = "Base Layer.spray";
	public const string Win = "Base Layer.win";
  }

  /// <summary>
  /// ShieldMax caps _shield in AddShield, SpeedLimitMax caps GetTotalSpeed, and JumpHeight is the
  /// peak of the sine arc in MoveRun.
  /// </summary>
  public const int ShieldMax = 1;
  public const float SpeedLimitMax = 60;
  public const float JumpHeight = 4;

  #endregion

  /// <summary>
  /// Set by the last Player to run Awake; OnDrawGizmos draws nothing until it is set.
  /// </summary>
  public static Player Instance = null;
  public Transform CenterPoint = null;
  public Transform HeadPoint = null;
  public Transform cachedTr = null;
  public GameObject[] skinMeshes;
  /// <summary>
  /// Set from outside; HandleInput calls Left or Right every frame while one is held, with left
  /// taking priority, and HandleAnimation picks lean states from them.
  /// </summary>
  [HideInInspector] public bool leftHold = false;
  [HideInInspector] public bool rightHold = false;

  // template
  private int _baseId = 0;
  private ConfigPlayerData _data = null;
  private ConfigPlayerLvData _lvData = null;
  private KupaoData.PlayerInfo _playerInfo = null;
  private int _clothes = 0;
  private ConfigChangeClothesData _clothesData = null;

  // track lane
  private int _curTrack = 0;
  private int _targetTrack = 0;

  // component cache
  private Rigidbody _rigidbody = null;
  private BoxCollider _collider = null;
  private CharacterController _controller = null;
  private SkinnedMeshRenderer _renderer = null;
  private Animator _animator = null;

  // animation states
  private AnimatorStateInfo _curStateInfo;
  /// <summary>
  /// State that HandleAnimation keeps replaying while hp is zero.
  /// </summary>
  private string _animDie = AnimDef.Die;

  // jump or drop
  private bool _isJump = false;
  private bool _isDrop = false;
  private bool _isRoll = false;
  private bool _isPaused = false;
  /// <summary>
  /// Ground height outside jumps and takeoff height during one; the jump arc is added on top of it.
  /// </summary>
  private float _curY = 0;

  // jump pad
  private bool m_isJumpPad = false;
  private BezierAnimator m_jumpPadPather = new BezierAnimator();
  private Item.JumpPadParms m_jumpPadParms;

  // rotate
  private Quaternion _curRot = Quaternion.identity;

  // scaling
  private float scale = 1f;
  private Vector3 _originScale = Vector3.one;

  // speed
  private float _speedRatio1 = 1f;
  private float _speedRatio2 = 1f;
  public float speed = 45f;
  public float damping = 1f;
  public float horizontalSpeed = 10f;
  public float horizontalDamping = 1f;

  // shield
  private int _shield = 0;

  // foot fall
  private bool _footFallStatus = false;

  // skills
  private List<Skill> m_skills = new List<Skill>();

  // buffs
  private List<Buff> m_buffs = new List<Buff>();
  /// <summary>
  /// Buff ids queued by AddLateBuff and applied in Update after the frame's buff updates.
  /// </summary>
  private List<int> m_buffIds = new List<int>();

  // god mode
  private IEnumerator _godBlinkHandle = null;

  // smoke
  private GameObject m_runSmoke = null;
  private GameObject m_rollSmoke = null;
  private GameObject m_shadow = null;

  // g sensor
  private bool m_GSensor = false;

  /// <summary>
  /// Camera shake strength, set to 0.3 on footfalls while scaled up and decayed in HandleMisc.
  /// </summary>
  private float m_shake = 0;

  // accel
  private bool m_isAccel = false;

  // audio
  private AudioSource _runningSnd;

  #region properties

  public int baseId {
	get { return _baseId; }
	set {
	  // Order matters: player info must exist before its level picks the level data, and clothes
	  // before their data; Setup runs last because it reads all of them.
	  _baseId = value;
	  _data = ConfigPlayerDataMgr.Get(value);
	  _playerInfo = Singleton<KupaoData>.Instance.AddPlayer(_baseId);
	  _lvData = ConfigPlayerLvDataMgr.GetData(value, _playerInfo.level);
	  _clothes = GameData.GetPlayerClothes(value);
	  _clothesData = ConfigChangeClothesDataMgr.Get(value, _clothes);
	  Setup();
	}
  }
  public ConfigPlayerData data { get { return _data; } }
  public ConfigPlayerLvData lvData { get { return _lvData; } }
  public KupaoData.PlayerInfo playerInfo { get { return _playerInfo; } }
  public int clothes { get { return _clothes; } }
  public ConfigChangeClothesData clothesData { get { return _clothesData; } }
  
  public int targetTrack { 
	get { return _targetTrack; }
	set {
	  _targetTrack = value;
	}
  }
  public int curTrack { get { return _curTrack; } set { _curTrack = value; } }
  public float curY { get { return _curY; } set { _curY = value; } }
  public bool isJump { get { return _isJump; } }
  public bool isRoll { get { return _isRoll; } }
  
  public float speedRatio1 { get { return _speedRatio1; } set { _speedRatio1 = value; } }
  public float speedRatio2 { get { return _speedRatio2; } set { _speedRatio2 = value; } }

  /// <summary>
  /// Only hp exactly equal to 0 counts as dead.
  /// </summary>
  public bool isDead { get { return _playerInfo.hp == 0; } }
  public bool hasShield { get { return _shield > 0; } }
  /// <summary>
  /// True while any one of the four listed buff types is active.
  /// </summary>
  public bool avoidInjury { get {
	return HasBuffs(Buff.Types.Propeller) 
	  || HasBuffs(Buff.Types.Stealth) 
	  || HasBuffs(Buff.Types.Zoom) 
	  || HasBuffs(Buff.Types.God);
	} }

  public List<Skill> skills { get { return m_skills; } }
  public List<Buff> buffs { get { return m_buffs; } }

  public bool isJumpPad { get { return m_isJumpPad; } }
  public bool isGSensor { get { return m_GSensor; } set { m_GSensor = value; } }

  /// <summary>
  /// World-space box made by shifting localBounds to the transform position; rotation is not
  /// applied.
  /// </summary>
  public Bounds bounds {
	get { 
	  Bounds bounds = localBounds;
	  bounds.center += cachedTr.position;
	  return bounds; 
	}
  }

  public Bounds localBounds {
	get { 
	  // Box from config centre and radius, both multiplied by scale; for example radius 0.5 at
	  // scale 2 gives a cube of side 2.
	  Bounds bounds = new Bounds(_data.bound2_center * scale, Vector3.one * _data.bound2_radius * 2f * scale);
	  return bounds;
	}
  }

  #endregion

  void OnDrawGizmos() {
	if (Instance == null) {
	  return;
	}
	Bounds bounds = this.bounds;
	Gizmos.matrix = Matrix4x4.identity;
	Gizmos.color = new Color(1f, 0.4f, 0f);
	Gizmos.DrawWireCube(bounds.center, bounds.size);
  }

  /// <summary>
  /// Caches components; the rigidbody is kinematic with no gravity, because the code moves the body
  /// by setting position directly.
  /// </summary>
  void Awake() {
	Instance = this;
	cachedTr = transform;
	_originScale = cachedTr.localScale;

	// disable character controller at first
	_controller = GetComponentInChildren<CharacterController>();
	if (_controller != null) {
	  _controller.enabled = false;
	}

	// rigidbody init
	_rigidbody = gameObject.GetComponent<Rigidbody>();
	if (_rigidbody == null) {
	  _rigidbody = gameObject.AddComponent<Rigidbody>();
	}
	_rigidbody.isKinematic = true;
	_rigidbody.useGravity = false;
	_rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

	// collider init
	_collider = gameObject.GetComponent<BoxCollider>();
	if (_collider == null) {
	  _collider = gameObject.AddComponent<BoxCollider>();
	}

	// objs
	_renderer = GetComponentInChildren<SkinnedMeshRenderer>();
	_animator = GetComponentInChildren<Animator>();
	_runningSnd = gameObject.GetComponent<AudioSource>();
	if (_runningSnd == null) {
	  _runningSnd = gameObject.AddComponent<AudioSource>();
	}
	_runningSnd.playOnAwake = false;
  }

  void Start() {
  }

  /// <summary>
  /// Meant to run after baseId is set: it records ground height, shows the mesh for the current
  /// clothes, and starts the running loop.
  /// </summary>
  public bool Init() {
	_curY = cachedTr.position.y;

	SetSkinMeshActive(ClothesToMeshIndex(_clothes));
	PlayRunningSnd();
	
	return true;
  }
	
  public void Free() {
	ClearSkills();
	ClearBuffs();
	StopAllSnd();
  }

  /// <summary>
  /// Ends any jump or jump pad and recentres both lanes on 0 without moving the transform.
  /// </summary>
  public void Reset() {
	if (_isJump) {
	  OnJumpEnd();
	}
	if (m_isJumpPad) {
	  OnJumpPadEnd();
	}
	_curTrack = 0;
	_targetTrack = 0;
	_curY = cachedTr.position.y;
	_curRot = Quaternion.identity;
  }

  /// <summary>
  /// Clothes 1 to 3 map to mesh 0 to 2; any other value gives -1, which SetSkinMeshActive ignores.
  /// </summary>
  public int ClothesToMeshIndex(int clothes) {
	switch (clothes) {
	  case 1:
		return 0;
	  case 2:
		return 1;
	  case 3:
		return 2;
	  default:
		return -1;
	}
  }

  public void SetSkinMeshActive(int index) {
	// An index outside the mesh array, such as -1 from ClothesToMeshIndex, leaves the meshes as
	// they are.
	if (index < 0 || index >= skinMeshes.Length) {
	  return;
	}
	for (int i = 0; i < skinMeshes.Length; ++i) {
	  skinMeshes[i].SetActive(i == index);
	}
	// The face animation is told which suit mesh is now shown.
	GetComponentInChildren<PlayerFaceAnimation>().SetSuit(skinMeshes[index]);
  }

  Vector3 TouchPositionTo3DWorld() {
	Vector3 touchPosition = Vector3.zero;
	touchPosition = Utils.ScreenPositionNormalized(Input.mousePosition);
	// Scales the normalized pointer position by 5 horizontally and 3 vertically.
	return new Vector3(touchPosition.x * 5.0f, touchPosition.y * 3.0f, 0);
  }

  public bool IsTouch3DWorld() {
	// True when the UI camera raycast finds nothing under the pointer.
	return !UICamera.Raycast(Input.mousePosition);
  }

  public bool IsTouchDown() {
	return Input.GetKeyDown(KeyCode.Mouse0);
  }

  bool IsTouchMove() {
	return Input.GetKey(KeyCode.Mouse0);
  }

  /// <summary>
  /// Floor height at the given lane's x, offset ofsZ along z from the player.
  /// </summary>
  float GetTrackHeight(int track, float ofsZ) {
	Vector3 p = cachedTr.position;
	p.x = track * Singleton<SceneHelper>.Instance.trackWidth;
	p.z += ofsZ;
	return Singleton<SceneHelper>.Instance.GetFloorHeight(p);
  }

  public void OnTrackChanged() {
	SoundManager.PlayAudio("player_change");
  }

  /// <summary>
  /// 向左逻辑
  /// </summary>
  public void Left() {
	if (isDead) {
	  return;
	}

	// try to change lane
	int maxTrack = Singleton<SceneHelper>.Instance.trackNum / 2;
	int oldTargetTrack = _targetTrack;
	// If a right move is under way, the lane being entered becomes the base, so Left heads back to
	// the lane just left. Because the target is built from _curTrack, holding Left steps one lane
	// at a time: until arrival, repeat calls produce the same target and return early.
	if (_curTrack < _targetTrack) {
	  _curTrack = _targetTrack;
	}
	_targetTrack = _curTrack - 1;
	_targetTrack = Mathf.Max(Mathf.Min(_targetTrack, maxTrack), -maxTrack);
	if (oldTargetTrack == _targetTrack) {
	  return;
	}

	// check land cliff
	float h1 = GetTrackHeight(_targetTrack, bounds.extents.z + 1f);
	float h2 = GetTrackHeight(_targetTrack, 0);
	if (h1 - cachedTr.position.y > 0.3f || h2 - cachedTr.position.y > 0.3f) {
	  _targetTrack = oldTargetTrack;
	  if (_curStateInfo.IsName(AnimDef.Run) || _curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.LeftHit) || _curStateInfo.IsName(AnimDef.Right) || _curStateInfo.IsName(AnimDef.RightHit)) {
		PlayAnim(AnimDef.LeftHit);
	  }
	}

	// change lane
	OnTrackChanged();
  }

  /// <summary>
  /// 向右逻辑
  /// </summary>
  public void Right() {
	if (isDead) {
	  return;
	}

	// try to change lane
	int maxTrack = Singleton<SceneHelper>.Instance.trackNum / 2;
	int oldTargetTrack = _targetTrack;
	// Mirror of Left: a left move under way is re-based on the lane being entered, so Right heads
	// back.
	if (_curTrack > _targetTrack) {
	  _curTrack = _targetTrack;
	}
	_targetTrack = _curTrack + 1;
	_targetTrack = Mathf.Max(Mathf.Min(_targetTrack, maxTrack), -maxTrack);
	if (oldTargetTrack == _targetTrack) {
	  return;
	}

	// check land clift
	float h1 = GetTrackHeight(_targetTrack, bounds.extents.z + 1f);
	float h2 = GetTrackHeight(_targetTrack, 0);
	if (h1 - cachedTr.position.y > 0.3f || h2 - cachedTr.position.y > 0.3f) {
	  _targetTrack = oldTargetTrack;
	  if (_curStateInfo.IsName(AnimDef.Run) || _curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.LeftHit) || _curStateInfo.IsName(AnimDef.Right) || _curStateInfo.IsName(AnimDef.RightHit)) {
		PlayAnim(AnimDef.RightHit);
	  }
	}

	// change lane
	OnTrackChanged();
  }

  /// <summary>
  /// 滚落逻辑
  /// </summary>
  public void Roll() {
	// Blocked while dead or already rolling, falling, jumping or on a jump pad; HandleAnimation
	// ends the roll once the roll state has played once.
	if (isDead || _isRoll || _isDrop || _isJump || m_isJumpPad) {
	  return;
	}
	Utils.PlayEffect(m_rollSmoke);
	SoundManager.PlayAudio("xiahua");
	_isRoll = true;
  }

  void OnRollEnd() {
	_isRoll = false;
	Singleton<KupaoData>.Instance.numRolls += 1;
  }

  /// <summary>
  /// 碰撞后的逻辑
  /// </summary>
  public void Hit() {
	// A dead player only gets the die state set; rolling, falling, jumping or riding a pad skips
	// the hit entirely.
	if (isDead) {
	  // keep last anim
	  _animDie = AnimDef.Die;
	  return;
	}
	if (_isRoll || _isDrop || _isJump || m_isJumpPad) {
	  return;
	}
	PlayAnim(AnimDef.Hit);
	// Negative speed makes MoveRun push the player backwards until MoveTowards brings speed back
	// up toward the maximum.
	speed = -10f;
	Singleton<KupaoData>.Instance.numKnocks += 1;
	// Records the distance of the first hit only, while the stored value is still zero or below.
	if (Singleton<KupaoData>.Instance.firstHitDistance <= 0f) {
	  Singleton<KupaoData>.Instance.firstHitDistance = Singleton<KupaoData>.Instance.GetTotalDistance();
	}
  }

  /// <summary>
  /// 特技逻辑
  /// </summary>
  public void Stunt() {
	PlayAnim(AnimDef.Stunt);
	Singleton<KupaoData>.Instance.numQTEs += 1;
  }

  public void Turn() {
	SoundManager.PlayAudio("player_slippery");
	PlayAnim(AnimDef.Turn);
  }

  public void Spray() {
	PlayAnim(AnimDef.Spray);
  }

  public void Win() {
	PlayAnim(AnimDef.Win);
  }

  /// <summary>
  /// Called by HandleMisc at the two footfall points of each run cycle; being scaled up adds camera
  /// shake.
  /// </summary>
  void OnLeftFootFall() {
	Utils.PlayEffect(m_runSmoke);
	if (scale > 1f) {
	  m_shake = 0.3f;
	}
  }

  void OnRightFootFall() {
	Utils.PlayEffect(m_runSmoke);
	if (scale > 1f) {
	  m_shake = 0.3f;
	}
  }

  void OnAccel(bool accel) {
	Logger.Debug("OnAccel {0}", accel);
	if (accel) {
	  SoundManager.PlayAudio("player_run");
	}
  }

  void HandleInput() {
	if (leftHold) {
	  Left();
	} else if (rightHold) {
	  Right();
	}
  }

  /// <summary>
  /// Priority order: dead, jump, roll, drop off a pad, jump pad, left lean, right lean, finish
  /// one-shot states, plain run. Each branch calls PlayAnim only when the state differs, since
  /// PlayAnim restarts the state at time 0.
  /// </summary>
  void HandleAnimation() {
	_curStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
	if (isDead) {
	  if (!_curStateInfo.IsName(_animDie)) {
		PlayAnim(_animDie);
	  }
	} else if (_isJump) {
	  if (!_curStateInfo.IsName(AnimDef.Jump)) {
		PlayAnim(AnimDef.Jump);
	  }
	} else if (_isRoll) {
	  if (!_curStateInfo.IsName(AnimDef.Roll)) {
		PlayAnim(AnimDef.Roll);
	  } else if (_curStateInfo.normalizedTime >= 1f) {
		OnRollEnd();
	  }
	} else if (_isDrop && !m_isJumpPad) {
	  if (!_curStateInfo.IsName(AnimDef.Drop)) {
		PlayAnim(AnimDef.Drop);
	  }
	} else if (m_isJumpPad) {
	  // Leaves a stunt playing while on the pad; any other state falls back to run.
	  if (_curStateInfo.IsName(AnimDef.Stunt)) {

	  } else if (!_curStateInfo.IsName(AnimDef.Run)) {
		PlayAnim(AnimDef.Run);
	  }
	} else if (leftHold && !rightHold) {
	  if (!_curStateInfo.IsName(AnimDef.Left)) {
		  PlayAnim(AnimDef.Left);
	  }
	} else if (!leftHold && rightHold) {
	  if (!_curStateInfo.IsName(AnimDef.Right)) {
		  PlayAnim(AnimDef.Right);
	  }
	} else if (_curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.Right) 
		|| _curStateInfo.IsName(AnimDef.LeftHit) || _curStateInfo.IsName(AnimDef.RightHit) 
		|| _curStateInfo.IsName(AnimDef.Hit)
		|| _curStateInfo.IsName(AnimDef.Turn)
		|| _curStateInfo.IsName(AnimDef.Spray)) {
	  // One-shot states go back to run after one full play.
	  if (_curStateInfo.normalizedTime >= 1f) {
		PlayAnim(AnimDef.Run);
	  }
	} else if (!m_GSensor) {
	  if (!_curStateInfo.IsName(AnimDef.Run)) {
		PlayAnim(AnimDef.Run);
	  }
	}
  }

  void MoveJumpPad() {
	m_jumpPadPather.Update();

	// The pather's position is used as the absolute world position; moving lower than last frame
	// marks the player as dropping.
	Vector3 p = m_jumpPadPather.deltaPosition;
	_curY = p.y;
	_isDrop = cachedTr.position.y > p.y;
	cachedTr.position = p;
	// Pitch sweeps from -25 to +25 degrees as pad time goes from 0 to 1; at time 0.5 it is level.
	_curRot = Quaternion.Euler(m_jumpPadPather.time * 50f - 25, 0, 0);

	if (m_jumpPadPather.time >= 1f) {
	  OnJumpPadEnd();
	}
  }

  void MoveRun() {
	float acceleration = _lvData.speed;
	float maxSpeed = _lvData.max_speed;
	// At most one clothes bonus applies here: speed-up is checked first, and the max-speed bonus
	// is used only without it.
	if (_clothesData.HasProps(ClothesProps.Props_SpeedUp)) {
	  acceleration += _clothesData.GetProps(ClothesProps.Props_SpeedUp);
	} else if (_clothesData.HasProps(ClothesProps.Props_MaxSpeed)) {
	  maxSpeed += _clothesData.GetProps(ClothesProps.Props_MaxSpeed);
	}
	maxSpeed += Singleton<KupaoData>.Instance.buffParms.speedAdd;

	// naturally acclerate
	speed = Mathf.MoveTowards(speed, maxSpeed, Time.deltaTime * acceleration);
	// Counts as accelerating while speed is non-negative and more than 0.1 below or above the
	// maximum; OnAccel fires only when this state changes.
	if (speed >= 0 && Mathf.Abs(speed - maxSpeed) > 0.1f) {
	  if (!m_isAccel) {
		m_isAccel = true;
		OnAccel(true);
	  }
	} else {
	  if (m_isAccel) {
		m_isAccel = false;
		OnAccel(false);
	  }
	}

	// move forward
	Vector3 pos = cachedTr.position + cachedTr.forward * GetTotalSpeed() * Time.deltaTime;

	// move sided
	if (!m_GSensor) {
	  // Example: trackWidth 3 and target lane -1 put the goal at x = -3.
	  float x = _targetTrack * Singleton<SceneHelper>.Instance.trackWidth;
	  pos.x = Mathf.MoveTowards(pos.x, x, Time.deltaTime * horizontalSpeed * horizontalDamping);
	  if (Mathf.Abs(pos.x - x) <= 0.1f) {
		_curTrack = _targetTrack;
	  }
	} else {
	  // Only the tilt direction matters after normalizing; the player drifts up to 30 units per
	  // second and stays between the centres of the two lanes beside the middle one.
	  Vector3 v = Vector3.zero;
	  v.x = Input.acceleration.x;
	  v.y = Input.acceleration.y;
	  v.Normalize();
	  v *= Time.deltaTime * 30f;
	  pos.x += v.x;
	  pos.x = Mathf.Min(pos.x, Singleton<SceneHelper>.Instance.trackWidth);
	  pos.x = Mathf.Max(pos.x, -Singleton<SceneHelper>.Instance.trackWidth);
	}

	// rotate slope ground
	_curRot = Quaternion.identity;
	SceneHelper.FloorArgs floor = Singleton<SceneHelper>.Instance.GetFloor(pos);
	if (floor.trans != null) {
	  ObstacleAi ai = floor.trans.GetComponent<ObstacleAi>();
	  // Floors belonging to the item with this id pitch the player by -25 degrees.
	  if (ai != null && ai.item.itemId == 23025) {
		_curRot = Quaternion.Euler(-25, 0, 0);
	  }
	}

	// jumping
	float h = floor.rayHit.y;
	if (_isJump) {
	  if (_curStateInfo.IsName(AnimDef.Jump)) {
		// Animation time 0 to 0.2 stays on the ground, 0.2 to 0.8 is stretched to 0 to 1, and
		// anything later is landed. Example: time 0.5 maps to 0.5, sin(π/2) = 1, so the player is
		// JumpHeight above the takeoff height.
		float t = _curStateInfo.normalizedTime;
		if (t < 0.2f) {
		  t = 0;
		} else if (t >= 0.8f) {
		  t = 1;
		} else {
		  t = (t - 0.2f) / 0.6f;
		}
		pos.y = _curY + Mathf.Sin(t * Mathf.PI) * JumpHeight;
		// The arc never goes below the floor; on landing, the final height becomes the new base.
		pos.y = Mathf.Max(pos.y, h);
		if (t >= 1f) {
		  _curY = pos.y;
		  OnJumpEnd();
		}
	  }
	} else {
	  // Off a jump, the player falls toward the floor at 10 units per second and climbs onto
	  // higher floor at 30.
	  if (pos.y > h) {
		pos.y = Mathf.MoveTowards(pos.y, h, Time.deltaTime * 10f);
	  } else {
		pos.y = Mathf.MoveTowards(pos.y, h, Time.deltaTime * 30f);
	  }
	  _curY = pos.y;
	}

	// check drop or not
	_isDrop = _curY - h >= 0.5f;

	// update
	cachedTr.position = pos;
  }

  /// <summary>
  /// Lets a dead body settle onto the floor at 10 units per second with no forward motion.
  /// </summary>
  void MoveDead() {
	Vector3 p = cachedTr.position;
	float h = Singleton<SceneHelper>.Instance.GetFloorHeight(p);
	p.y = Mathf.MoveTowards(p.y, h, Time.deltaTime * 10f);
	_curY = p.y;
	_isDrop = cachedTr.position.y > p.y;
	cachedTr.position = p;
  }

  void HandleMove() {
	if (isDead) {
	  MoveDead();
	} else if (m_isJumpPad) {
	  MoveJumpPad();
	} else {
	  MoveRun();
	}
  }

  /// <summary>
  /// The collider sits on the scaled transform, so dividing by scale keeps its world size in line
  /// with the scaled bounds.
  /// </summary>
  void HandleCollider() {
	if (_collider == null) {
	  return;
	}
	Bounds b = localBounds;
	float k = 1f / scale;
	_collider.center = b.center * k;
	_collider.size = b.size * k;
  }

  /// <summary>
  /// Scale moves at 10 units per second and rotation at 60 degrees per second; a larger player
  /// animates more slowly, so at scale 2 the animator runs at half speed.
  /// </summary>
  void HandleMisc() {
	// scaling
	cachedTr.localScale = Vector3.MoveTowards(cachedTr.localScale, _originScale * scale, Time.deltaTime * 10f);
	
	// rotating
	cachedTr.rotation = Quaternion.RotateTowards(cachedTr.rotation, _curRot, Time.deltaTime * 60);

	// animation speed
	_animator.speed = 1f / scale;

	// footfall
	if (_curStateInfo.IsName(AnimDef.Run) || _curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.Right)) {
	  const float t = 0.5f;
	  const float t2 = 0;
	  // Two events per run cycle: the right foot when the cycle fraction passes 0.5, and the left
	  // foot when it wraps back below 0.5. The flag alternates so each event fires once per cycle.
	  float f = _curStateInfo.normalizedTime % 1f;
	  if (_footFallStatus) {
		if (f >= t2 && f < t) {
		  _footFallStatus = false;
		  OnLeftFootFall();
		}
	  } else {
		if (f >= t) {
		  _footFallStatus = true;
		  OnRightFootFall();
		}
	  }
	}

	// shake
	if (m_shake > 0f) {
	  CameraController.Instance.shake = m_shake;
	  // Decays by 0.8 per frame; starting from 0.3 it drops below 0.001 after about 26 frames, and
	  // then it is zeroed on the camera as well.
	  m_shake *= 0.8f;
	  if (m_shake <= 0.001f) {
		m_shake = 0;
		CameraController.Instance.shake = 0;
	  }
	}

	if (m_shadow != null) {
	  Vector3 p = m_shadow.transform.position;
	  float h = Singleton<SceneHelper>.Instance.GetFloorHeight(p);
	  p.y = h + 0.1f;
	  float ofs = cachedTr.position.y - h;
	  ofs = Mathf.Max(Mathf.Min(ofs, 4.0f), 0);
	  // The shadow stays 0.1 above the floor; its size is 4 on the ground and shrinks by the
	  // height above the floor, down to 2 at a height of 2 or more.
	  float s = (4.0f - ofs) / 4.0f * 4.0f;
	  s = Mathf.Max(s, 2);
	  m_shadow.transform.position = p;
	  m_shadow.transform.localScale = Vector3.one * s;
	}
  }

  /// <summary>
  /// Order matters: input comes before animation so the lean uses this frame's hold state, and
  /// animation comes before the move so the jump arc reads fresh state info.
  /// </summary>
  void Update() {
	if (_isPaused) {
	  return;
	}

	HandleInput();
	
	HandleAnimation();

	HandleMove();

	HandleCollider();

	HandleMisc();
	
	// skills
	for (int i = 0; i < m_skills.Count; ++i) {
	  m_skills[i].OnUpdate();
	}

	// buffs
	bool removeBuff = false;
	// Walks backwards so RemoveAt does not skip the next buff.
	for (int i = m_buffs.Count - 1; i >= 0; --i) {
	  m_buffs[i].OnUpdate();
	  if (m_buffs[i].isEnd) {
		m_buffs[i].Destroy();
		m_buffs.RemoveAt(i);
		removeBuff = true;
	  }
	}
	// Queued ids are applied newest first; AddBuff refreshes the HUD itself, so the later refresh
	// only covers buffs that ended.
	for (int i = m_buffIds.Count - 1; i >= 0; --i) {
	  AddBuff(m_buffIds[i]);
	  m_buffIds.RemoveAt(i);
	}
	if (removeBuff) {
	  SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
	}

	// score
	KupaoModeInfinite infinite = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
	if (infinite.isStarted && !infinite.isEnd) {
	  // In the start scene, distance grows by however far z has passed the recorded total. Other
	  // scenes that are not rainbow scenes add one score per frame.
	  if (Singleton<SceneHelper>.Instance.type == infinite.startScene) {
		float delta = cachedTr.position.z - Singleton<KupaoData>.Instance.GetTotalDistance();
		if (delta > 0f) {
		  _playerInfo.AddDistance(delta);
		}
	  } else if (!Singleton<SceneHelper>.Instance.rainbowType) {
		_playerInfo.AddScore(1f);
	  }
	  // hp
	  if (!Singleton<SceneHelper>.Instance.bossType && !Singleton<SceneHelper>.Instance.rainbowType && !SingletonWindow<HUDWindow>.Instance.startQTE) {
		// Drain uses max_speed_cost at or above max speed, otherwise speed_cost. Example: cost 2,
		// hpRatio 1 and a 0.02 s frame remove 0.04 hp.
		float cost = lvData.max_speed_cost;
		if (speed < lvData.max_speed) {
		  cost = lvData.speed_cost;
		}
		if (infinite.type == IKupaoMode.Types.Infinite) {
		  _playerInfo.AddHp(-Time.deltaTime * cost * Singleton<KupaoData>.Instance.buffParms.hpRatio);
		} else if (infinite.type == IKupaoMode.Types.Task) {
		  _playerInfo.AddHp(-Time.deltaTime * cost * Singleton<KupaoData>.Instance.buffParms.hpRatio);
		}
	  }
	}
  }

  public float GetTotalSpeed() {
	// Example: speed 45 with ratios 1.5 and 1 and damping 1 gives 67.5, which is capped to 60.
	float speed = this.speed * _speedRatio1 * _speedRatio2 * damping;
	speed = Mathf.Min(speed, SpeedLimitMax);
	return speed;
  }

  public bool IsPlayingAnim(string stateName) {
	return _curStateInfo.IsName(stateName);
  }

  public void PlayAnim(string stateName, float duration = 0) {
	if (string.IsNullOrEmpty(stateName)) {
	  return;
	}

	// Restarts the state at time 0 on the default layer; Update(0) applies it at once, so this
	// frame's later IsName checks already see the new state.
	_animator.Play(stateName, -1, 0);
	_animator.Update(0);
	_curStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
  }

  void Setup() {
	// Adds every skill for this job whose open level is reached, then fills hp to its maximum.
	List<ConfigSkillData> skills = ConfigSkillDataMgr.GetByJob(_data.id);
	for (int i = 0; i < skills.Count; ++i) {
	  if (skills[i].open_lv <= _playerInfo.level) {
		m_skills.Add(new Skill(skills[i].id));
	  }
	}

	// 油桶
	if (_clothesData.HasProps(ClothesProps.Props_Oil)) {
	  // PlayerInfo is kept across revives, so the bonus is set on the level's life, not added again.
	  _playerInfo.hpMax = _lvData.life + _clothesData.GetProps(ClothesProps.Props_Oil);
	}
	_playerInfo.hp = _playerInfo.hpMax;
  }

  /// <summary>
  /// Casts every skill of the given passive type that is not cooling down.
  /// </summary>
  public void CastPassiveSkill(Skill.PassiveTypes type) {
	for (int i = 0; i < m_skills.Count; ++i) {
	  if (m_skills[i].passiveType == type && !m_skills[i].isCD) {
		m_skills[i].Cast();
	  }
	}
  }

  /// <summary>
  /// Returns the highest-level skill at that UI slot, keeping the first one on equal levels, or
  /// null when none match.
  /// </summary>
  public Skill FindSkillByUIPos(int pos) {
	Skill skill = null;
	for (int i = 0; i < m_skills.Count; ++i) {
	  if (m_skills[i].data.ui_pos == pos) {
		if (skill == null || skill.level < m_skills[i].level) {
		  skill = m_skills[i];
		}
	  }
	}
	return skill;
  }

  public Skill FindMaxLvSkill(int type) {
	Skill skill = null;
	for (int i = 0; i < m_skills.Count; ++i) {
	  if (m_skills[i].type == type) {
		if (skill == null || skill.level < m_skills[i].level) {
		  skill = m_skills[i];
		}
	  }
	}
	return skill;
  }

  /// <summary>
  /// Finds the slot's skill, then returns the highest-level skill sharing its type.
  /// </summary>
  public Skill FindSkillByUIPosMaxLv(int pos) {
	Skill skill = FindSkillByUIPos(pos);
	if (skill != null) {
	  skill = FindMaxLvSkill(skill.type);
	}
	return skill;
  }

  public void ClearSkills() {
	for (int i = 0; i < m_skills.Count; ++i) {
	  m_skills[i].Destroy();
	}
	m_skills.Clear();
  }

  /// <summary>
  /// Unknown ids, for which Create gives null, are ignored; conflicting mutex buffs are removed
  /// before the overlap rules run.
  /// </summary>
  public void AddBuff(int buffId) {
	Buff buff = Buff.Create(buffId);
	if (buff == null) {
	  return;
	}
		
	// mutex
	BuffMutex(buff);

	// overlap
	if (buff.overlapFlags != Buff.OverlapFlags.None) {
	  List<Buff> buffs = FindBuffs(buff.type);
	  if (buffs.Count > 0) {
		if (buffs.Count > 1) {
		  Logger.Error("Overlap buffs count = {0}, must be 1.", buffs.Count);
		}
		// Replace: a lower-level newcomer is dropped; otherwise the old buff is destroyed and the
		// new one starts.
		if (buff.overlapFlags == Buff.OverlapFlags.Replace) {
		  if (buff.level < buffs[0].level) {
			return;
		  }
		} else if (buff.overlapFlags == Buff.OverlapFlags.Overlap) {
		  if (buff.level < buffs[0].level) {
			buffs[0].overlapTimes += buff.Duration;
			return;
		  } else {
			buff.overlapTimes += buffs[0].remainSeconds;
		  }
		}
		buffs[0].Destroy();
		m_buffs.Remove(buffs[0]);
	  }
	}
	buff.Start();
	m_buffs.Add(buff);
	SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
  }

  public void AddBuff(Buff.Types type, int level) {
	// Id is type times 100 plus level, so type 3 at level 2 gives 302.
	int buffId = (int)type * 100 + level;
	AddBuff(buffId);
  }

  public void AddLateBuff(int buffId) {
	// Defers the buff to the end of the next Update's buff pass.
	m_buffIds.Add(buffId);
  }

  public void AddLateBuff(Buff.Types type, int level) {
	int buffId = (int)type * 100 + level;
	AddLateBuff(buffId);
  }

  /// <summary>
  /// Removes every buff of the given type, destroying each one; the HUD is not refreshed here.
  /// </summary>
  public void RemoveBuff(Buff.Types type) {
	for (int i = m_buffs.Count - 1; i >= 0; --i) {
	  if (m_buffs[i].type == type) {
		m_buffs[i].Destroy();
		m_buffs.RemoveAt(i);
	  }
	}
  }

  public void RemoveBuff(System.Predicate<Buff> match) {
	for (int i = m_buffs.Count - 1; i >= 0; --i) {
	  if (match(m_buffs[i])) {
		m_buffs[i].Destroy();
		m_buffs.RemoveAt(i);
	  }
	}
  }

  public bool HasBuffs(Buff.Types type) {
	for (int i = 0; i < m_buffs.Count; ++i) {
	  if (m_buffs[i].type == type) {
		return true;
	  }
	}
	return false;
  }

  public bool HasBuff(int buffId) {
	for (int i = 0; i < m_buffs.Count; ++i) {
	  if (m_buffs[i].buffId == buffId) {
		return true;
	  }
	}
	return false;
  }

  public List<Buff> FindBuffs(int buffId) {
	List<Buff> buffs = new List<Buff>();
	for (int i = 0; i < m_buffs.Count; ++i) {
	  if (m_buffs[i].buffId == buffId) {
		buffs.Add(m_buffs[i]);
	  }
	}
	return buffs;
  }

  public List<Buff> FindBuffs(Buff.Types type) {
	List<Buff> buffs = new List<Buff>();
	for (int i = 0; i < m_buffs.Count; ++i) {
	  if (m_buffs[i].type == type) {
		buffs.Add(m_buffs[i]);
	  }
	}
	return buffs;
  }

  public void ClearBuffs() {
	for (int i = 0; i < m_buffs.Count; ++i) {
	  m_buffs[i].Destroy();
	}
	m_buffs.Clear();
  }

  /// <summary>
  /// Mutex group 0 means none; other active buff types in the same group are destroyed, while buffs
  /// of the same type are left to the overlap rules.
  /// </summary>
  void BuffMutex(Buff buff) {
	if (buff.data.mutex == 0) {
	  return;
	}
	for (int i = m_buffs.Count - 1; i >= 0; --i) {
	  if (m_buffs[i].type != buff.type && m_buffs[i].data.mutex == buff.data.mutex) {
		m_buffs[i].Destroy();
		m_buffs.RemoveAt(i);
	  }
	}
  }

  /// <summary>
  /// 暂停运行
  /// </summary>
  public void SetPause(bool val) {
	_isPaused = val;
  }

  public void SetScale(float scale) {
	// Bounds change at once; the visible size catches up gradually in HandleMisc.
	this.scale = scale;
  }

  /// <summary>
  /// 跳跃
  /// </summary>
  public void Jump() {
	// Starts a jump only from plain running; MoveRun and HandleAnimation carry it through.
	if (isDead || _isJump || m_isJumpPad || _isDrop || _isRoll) {
	  return;
	}
	_isJump = true;
  }

  void OnJumpEnd() {
	_isJump = false;
	Singleton<KupaoData>.Instance.numJumps += 1;
  }

  void OnJumpOverObstacle(Item item) {
	Logger.Debug("Jump over obstacle {0}", item.name);
  }

  public void AddShield(int value) {
	_shield += value;
	// Keeps the shield between 0 and ShieldMax, so adding 1 to a full shield leaves 1.
	_shield = Mathf.Max(Mathf.Min(_shield, ShieldMax), 0);
  }

  /// <summary>
  /// 弹跳
  /// </summary>
  public void JumpPad(Vector3 jumpPadPos, Item.JumpPadParms jpp) {
	if (isDead || m_isJumpPad) {
	  return;
	}
	// A non-positive duration is rejected before any state changes.
	if (jpp.duration <= 0) {
	  Logger.Error("Jump pad duration illegal");
	  return;
	}

	if (_isJump) {
	  OnJumpEnd();
	}

	// bezier controller
	Vector3 p0 = cachedTr.position;
	// A cubic curve whose two middle control points both sit at the midpoint, raised by the pad's
	// height, ending at the pad position plus its offset.
	Vector3 p2 = jumpPadPos + jpp.delta;
	Vector3 p1 = p0 + (p2 - p0) * 0.5f;
	p1.y += jpp.height;
	m_jumpPadPather.SetParms(p0, p1, p1, p2, jpp.duration);
	m_jumpPadParms = jpp;
	m_isJumpPad = true;

	// set track
	_targetTrack = (int)(m_jumpPadPather.bezier.GetPoint(1f).x / Singleton<SceneHelper>.Instance.trackWidth);
	_curTrack = _targetTrack;
  }

  void OnJumpPadEnd() {
	m_isJumpPad = false;
  }

  public void SetTransparent(float value) {
  }

  #region sound
  public void PlayQTESuccessVoice() {
	// The voice key uses baseId modulo 100, so baseId 1203 plays "role3_5".
	SoundManager.PlayVoice(string.Format("role{0}_5", baseId % 100));
  }

  public void PlayDeadVoice() {
	SoundManager.PlayVoice(string.Format("role{0}_2", baseId % 100));
  }

  public void PlaySkillVoice() {
	SoundManager.PlayVoice(string.Format("role{0}_4", baseId % 100));
  }

  public void PlayFeverVoice() {
	SoundManager.PlayVoice(string.Format("role{0}_3", baseId % 100));
  }

  public void PlayRunningSnd() {
	// The clip loads asynchronously, and the callback starts playback whenever it arrives.
	Singleton<AssetMgr>.Instance.LoadSound("player_moving", delegate(AudioClip clip) {
	  _runningSnd.clip = clip;
	  _runningSnd.Play();
	});
  }

  public void StopRunningSnd() {
	_runningSnd.Stop();
  }

  public void StopAllSnd() {
	StopRunningSnd();
  }
  #endregion
}
