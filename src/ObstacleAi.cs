/*
 * Animates an obstacle item as the player approaches along Z: forward, backward or bouncing
 * motion, a sideways or vertical shift, a queue of animator states, rotations and proximity
 * sounds, each starting when the player comes within its own trigger distance. Settings come from
 * inspector fields, another ObstacleAi or a map-object config record, and each of those paths ends
 * in the parameterless Init, which resets trigger state so the component can be set up again. The
 * item property must be assigned before Init, because Init reads the item's transform and data.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleAi : MonoBehaviour {
	public enum ActionTypes {
		None = 0,
		KeepLeft = 1,
		KeepRight = 2,
		Ascend = 3,
		Descend = 4,
	}

	public enum MotionTypes {
		Static = 0,
		Forward = 1,
		Backward = 2,
		Bounce = 3,
	}

	public enum RotateTypes {
		None = 0,
		CycleX = 1,
		CycleY = 2,
		CycleZ = 3,
		AngleX = 4,
		AngleY = 5,
		AngleZ = 6,
	}

	public class AnimDef {
		public const string Init = "game_init";
		public const string Hit = "game_hit";
	}

	/// <summary>
	/// Defaults for the configurable distances and speeds; MotionTriggerDistanceDefault is also
	/// used in Update as the cycling rotation rate of 100 degrees per second.
	/// </summary>
	public const float MotionTriggerDistanceDefault = 100f;
	public const float MotionMoveDistanceDefault = 0f;
	public const float MotionSpeedDefault = 20f;

	public const float ActionTriggerDistanceDefault = 40f;
	public const float ActionMoveDistanceDefault = 3f;
	public const float ActionMoveSpeedDefault = 10f;

	public const float AnimTriggerDistanceDefault = 40f;

	public const float RotationTriggerDistanceDefault = 60f;

	[SerializeField]
	public MotionTypes motionType;

	public float motionTriggerDistance = MotionTriggerDistanceDefault;

	public float motionMoveDistance = MotionMoveDistanceDefault;

	public float motionSpeed = MotionSpeedDefault;

	[SerializeField]
	public ActionTypes actionType;

	public float actionTriggerDistance = ActionTriggerDistanceDefault;

	public float actionMoveDistance = ActionMoveDistanceDefault;

	public float actionMoveSpeed = ActionMoveSpeedDefault;

	public string animName = string.Empty;

	public float animTriggerDistance = AnimTriggerDistanceDefault;

	/// <summary>
	/// Run distances between which the item is shown; a value of 0 disables that bound.
	/// </summary>
	public float activeDistanceMin;

	public float activeDistanceMax;

	/// <summary>
	/// Comma-separated X positions, one of which Init picks at random.
	/// </summary>
	public string randomPositionX = string.Empty;

	[SerializeField]
	public RotateTypes rotationType;

	public float rotationTriggerDistance = RotationTriggerDistanceDefault;

	/// <summary>
	/// Target Euler angle in degrees for the Angle rotation types, applied to the axis the type
	/// names.
	/// </summary>
	public float rotationAngles;

	private Vector3 m_originLocalPos = Vector3.zero;
	private Quaternion m_originLocalRot = Quaternion.identity;
	private Vector3 m_originPos = Vector3.zero;

	private Item m_item;
	private Animator m_animator;
	private bool m_motionTriggered;
	private bool m_actionTriggered;
	private bool m_animTriggered;
	private bool m_rotationTriggered;
	private bool m_soundPlayed;
	private bool m_beyondSndPlayed;

	private Vector3 m_motionDir = Vector3.zero;
	private Vector3 m_motionDstPos = Vector3.zero;

	private Vector3 m_actionDstPos = Vector3.zero;

	private Queue<string> m_anims = new Queue<string>();

	private bool m_paused;
	private bool m_animHit;

	/// <summary>
	/// Static, so it is shared by all obstacles: each Init of a Cycle rotation type advances it by
	/// 5 degrees, staggering the starting angle of successive cycling obstacles.
	/// </summary>
	private static float m_startAngles;
	private Quaternion m_rotationAngles = Quaternion.identity;

	/// <summary>
	/// Largest trigger distance, at least 200; Update skips the obstacle while it is farther ahead
	/// than this.
	/// </summary>
	private float triggerDistMax;

	public bool paused {
		get { return m_paused; }
		set { m_paused = value; }
	}

	public Item item {
		get { return m_item; }
		// When this component sits on a child of the item, the child's local pose is captured here
		// so Init can restore it each time.
		set {
			m_item = value;
			if (transform != m_item.transform) {
				m_originLocalPos = transform.localPosition;
				m_originLocalRot = transform.localRotation;
			}
		}
	}

	public Vector3 originPos {
		get { return m_originPos; }
		set { m_originPos = value; }
	}

	public void Init() {
		if (!string.IsNullOrEmpty(randomPositionX)) {
			string[] args = randomPositionX.Split(',');
			Vector3 pos = m_item.transform.position;
			float x;
			// A failed parse leaves the item's position unchanged; with "-2,0,2" the item lands on
			// one of those three X values.
			if (float.TryParse(args[Utils.Rnd(0, args.Length)], out x)) {
				pos.x = x;
				m_item.transform.position = pos;
			}
		}

		if (transform != m_item.transform) {
			transform.localPosition = m_originLocalPos;
			transform.localRotation = m_originLocalRot;
		}

		m_animator = GetComponent<Animator>();

		// Taken after the random X and the pose reset, so Bounce oscillates around the final
		// starting point.
		m_originPos = transform.position;
		
		switch (motionType) {
		case MotionTypes.Static:
			m_motionDir = Vector3.zero;
			break;
		case MotionTypes.Forward:
			m_motionDir = Vector3.forward;
			break;
		case MotionTypes.Backward:
			m_motionDir = Vector3.back;
			break;
		case MotionTypes.Bounce:
			m_motionDir = Vector3.up;
			break;
		}

		// Zero means no Z stop; otherwise the stop is the start Z plus the distance, e.g. 10 + 30
		// gives 40.
		m_motionDstPos = Vector3.zero;
		if (motionMoveDistance != 0) {
			m_motionDstPos = transform.position;
			m_motionDstPos.z += motionMoveDistance;
		}

		switch (actionType) {
		case ActionTypes.None:
			break;
		case ActionTypes.KeepLeft:
			// Only the axis being shifted is set, and Update reads only that component for this
			// action type.
			m_actionDstPos.x = transform.position.x - actionMoveDistance;
			break;
		case ActionTypes.KeepRight:
			m_actionDstPos.x = transform.position.x + actionMoveDistance;
			break;
		case ActionTypes.Ascend:
			m_actionDstPos.y = transform.position.y + actionMoveDistance;
			break;
		case ActionTypes.Descend:
			m_actionDstPos.y = transform.position.y - actionMoveDistance;
			break;
		}

		switch (rotationType) {
		case RotateTypes.None:
			break;
		case RotateTypes.CycleX:
			transform.Rotate(m_startAngles, 0f, 0f);
			break;
		case RotateTypes.CycleY:
			transform.Rotate(0f, m_startAngles, 0f);
			break;
		case RotateTypes.CycleZ:
			transform.Rotate(0f, 0f, m_startAngles);
			break;
		case RotateTypes.AngleX:
			m_rotationAngles = Quaternion.Euler(rotationAngles, 0f, 0f);
			break;
		case RotateTypes.AngleY:
			m_rotationAngles = Quaternion.Euler(0f, rotationAngles, 0f);
			break;
		case RotateTypes.AngleZ:
			m_rotationAngles = Quaternion.Euler(0f, 0f, rotationAngles);
			break;
		}
		if (rotationType >= RotateTypes.CycleX && rotationType <= RotateTypes.CycleZ) {
			m_startAngles += 5;
			m_startAngles %= 360;
		}
		
		m_motionTriggered = false;
		m_actionTriggered = false;
		m_animTriggered = false;
		m_rotationTriggered = false;
		m_soundPlayed = false;
		m_beyondSndPlayed = false;
		m_paused = false;
		m_anims.Clear();
		// The hit state is kept apart as a flag and played while the item is hit; every other name
		// is queued to play in order.
		if (!string.IsNullOrEmpty(animName)) {
			string[] anims = animName.Split(',');
			for (int i = 0; i < anims.Length; ++i) {
				if (!string.IsNullOrEmpty(anims[i])) {
					if (anims[i] == AnimDef.Hit) {
						m_animHit = true;
					}
					else {
						m_anims.Enqueue(anims[i]);
					}
				}
			}
		}

		if (activeDistanceMin > 0 || activeDistanceMax > 0) {
			float distance = Singleton<KupaoData>.Instance.GetTotalDistance();
			// With min 500, max 0 and a run distance of 300 the item is hidden; at 600 it is shown
			// again.
			if ((activeDistanceMin > 0 && activeDistanceMin > distance) || (activeDistanceMax > 0 && activeDistanceMax < distance)) {
				m_item.gameObject.SetActive(false);
			}
			else if (!m_item.gameObject.activeSelf) {
				m_item.gameObject.SetActive(true);
			}
		}

		triggerDistMax = Mathf.Max(200f,
			motionTriggerDistance, actionTriggerDistance, animTriggerDistance, rotationTriggerDistance, m_item.data.snd_trigger_dist);
	}

	public void Init(ObstacleAi other) {
		motionType = other.motionType;
		motionTriggerDistance = other.motionTriggerDistance;
		motionMoveDistance = other.motionMoveDistance;
		motionSpeed = other.motionSpeed;
		actionType = other.actionType;
		actionTriggerDistance = other.actionTriggerDistance;
		actionMoveDistance = other.actionMoveDistance;
		actionMoveSpeed = other.actionMoveSpeed;
		animName = other.animName;
		animTriggerDistance = other.animTriggerDistance;
		randomPositionX = other.randomPositionX;
		activeDistanceMin = other.activeDistanceMin;
		activeDistanceMax = other.activeDistanceMax;
		rotationType = other.rotationType;
		rotationTriggerDistance = other.rotationTriggerDistance;
		rotationAngles = other.rotationAngles;

		Init();
	}

	public void Init(ConfigMapObjectData cmod) {
		ConfigMapObjectData.Fields fields = cmod.fields;
		motionType = fields.motion_type;
		motionTriggerDistance = fields.motion_trigger_distance;
		motionMoveDistance = fields.motion_move_distance;
		motionSpeed = fields.motion_speed;
		actionType = fields.action_type;
		actionTriggerDistance = fields.action_trigger_distance;
		actionMoveDistance = fields.action_move_distance;
		actionMoveSpeed = fields.action_move_speed;
		animName = fields.anim_name;
		animTriggerDistance = fields.anim_trigger_distance;
		randomPositionX = cmod.rnd_x;
		activeDistanceMin = fields.active_distance_min;
		activeDistanceMax = fields.active_distance_max;
		rotationType = fields.rotation_type;
		rotationTriggerDistance = fields.rotation_trigger_distance;
		rotationAngles = fields.rotation_angles;

		Init();
	}

	void UpdateSound() {
		float trigDist = transform.position.z;

		if (!string.IsNullOrEmpty(m_item.data.hit_soundfx) && !m_soundPlayed) {
			// Plays the hit sound once, when the obstacle is less than snd_trigger_dist ahead of
			// the player.
			if (trigDist - Player.Instance.cachedTr.position.z < m_item.data.snd_trigger_dist) {
				SoundManager.PlayAudio(m_item.data.hit_soundfx);
                m_soundPlayed = true;
			}
		}

		if (m_item.data.detailtype == 1
            && !m_beyondSndPlayed) { 
            // Items of detail type 1 play a pass-by sound once the player's Z goes beyond the
            // obstacle's.
            if (Player.Instance.cachedTr.position.z > trigDist) {
				SoundManager.PlayAudio("roadblock_car");
				m_beyondSndPlayed = true;
			}
		}
	}

	void Update() {
		if (Player.Instance == null || m_paused || m_item == null || m_item.isKnock) {
			return;
		}

		// Only the forward gap along Z counts here; the triggers below use full 3D distance.
		if (transform.position.z - Player.Instance.cachedTr.position.z > triggerDistMax) {
			return;
		}

		Vector3 pos = transform.position;
		if (m_motionTriggered) {
			switch (motionType) {
			default:
				// Static has a zero direction, so it takes this branch without moving.
				pos += m_motionDir * Time.deltaTime * motionSpeed;
				if (motionMoveDistance > 0f) {
					// Clamping Z alone keeps the position from overshooting the Z stop point;
					// the sign of the distance picks Min or Max.
					pos.z = Mathf.Min(pos.z, m_motionDstPos.z);
				}
				else if (motionMoveDistance < 0f) {
					pos.z = Mathf.Max(pos.z, m_motionDstPos.z);
				}
				break;
			case MotionTypes.Bounce:
				// One oscillation per second, 0.5 units above and below m_originPos, followed at
				// ActionMoveSpeedDefault, 10 units per second.
				var wave = Mathf.Sin(Time.time * Mathf.PI * 2f);
				var mDstPos = m_originPos + m_motionDir * wave * 0.5f;
				pos = Vector3.MoveTowards(pos, mDstPos, Time.deltaTime * ActionMoveSpeedDefault);
				break;
			}
		}
		else {
			// Comparing squared lengths avoids a square root: a trigger distance of 100 tests
			// against 10000.
			if ((Player.Instance.cachedTr.position - pos).sqrMagnitude <= (motionTriggerDistance * motionTriggerDistance)) {
				m_motionTriggered = true;
			}
		}

		// Each frame moves actionMoveSpeed units per second and clamps at the destination, so the
		// shift stops actionMoveDistance from the start.
		if (m_actionTriggered) {
			if (actionType == ActionTypes.KeepLeft) {
				pos.x -= Time.deltaTime * actionMoveSpeed;
				pos.x = Mathf.Max(m_actionDstPos.x, pos.x);
			}
			else if (actionType == ActionTypes.KeepRight) {
				pos.x += Time.deltaTime * actionMoveSpeed;
				pos.x = Mathf.Min(m_actionDstPos.x, pos.x);
			}
			else if (actionType == ActionTypes.Ascend) {
				pos.y += Time.deltaTime * actionMoveSpeed;
				pos.y = Mathf.Min(m_actionDstPos.y, pos.y);
			}
			else if (actionType == ActionTypes.Descend) {
				pos.y -= Time.deltaTime * actionMoveSpeed;
				pos.y = Mathf.Max(m_actionDstPos.y, pos.y);
			}
		}
		else {
			if ((Player.Instance.cachedTr.position - pos).sqrMagnitude <= (actionTriggerDistance * actionTriggerDistance)) {
				m_actionTriggered = true;
			}
		}

		if (m_animator != null) {
			var monitor = m_animator.GetCurrentAnimatorStateInfo(0);
			// The hit animation takes priority over the queue and the idle state while the item is
			// hit, and restarts only when another state is showing.
			if (m_animHit && m_item.isHit) {
				var play = true;
				if (play) {
					if (!monitor.IsName(ObstacleAi.AnimDef.Hit)) {
						m_animator.Play(AnimDef.Hit, -1, 0f);
					}
				}
			}
			else if (m_animTriggered) {
				// Each queued state plays from its start; a non-looping state at normalized time 1
				// is dequeued so the next plays, while a looping one stays current.
				if (m_anims.Count > 0) {
					if (!monitor.IsName(m_anims.Peek())) {
						m_animator.Play(m_anims.Peek(), -1, 0f);
					}
					else if (monitor.normalizedTime >= 1f && !monitor.loop) {
						m_anims.Dequeue();
					}
				}
			}
			else {
				// Until the trigger distance is reached, the Init state is held.
				if (!monitor.IsName(AnimDef.Init)) {
					m_animator.Play(AnimDef.Init, -1, 0f);
				}

				if ((Player.Instance.cachedTr.position - pos).sqrMagnitude <= (animTriggerDistance * animTriggerDistance)) {
					m_animTriggered = true;
				}
			}
		}

		switch (rotationType) {
		case RotateTypes.None:
			break;
		case RotateTypes.CycleX:
			// Cycling rotates continuously at 100 degrees per second without any trigger.
			transform.Rotate(Time.deltaTime * MotionTriggerDistanceDefault, 0f, 0f);
			break;
		case RotateTypes.CycleY:
			transform.Rotate(0f, Time.deltaTime * MotionTriggerDistanceDefault, 0f);
			break;
		case RotateTypes.CycleZ:
			transform.Rotate(0f, 0f, Time.deltaTime * MotionTriggerDistanceDefault);
			break;
		case RotateTypes.AngleX:
		case RotateTypes.AngleY:
		case RotateTypes.AngleZ:
			if (m_rotationTriggered) {
				// Turns toward the target local rotation at up to 30 degrees per second.
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, m_rotationAngles, Time.deltaTime * 30f);
			}
			else {
				if ((Player.Instance.cachedTr.position - pos).sqrMagnitude <= (rotationTriggerDistance * rotationTriggerDistance)) {
					m_rotationTriggered = true;
				}
			}
			break;
		}
		
		// Motion and action changes are both collected in pos and written once.
		transform.position = pos;

		UpdateSound();
	}
}
