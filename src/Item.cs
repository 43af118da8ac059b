/*
 * Runs one pooled collectible, trigger or obstacle on the runner track, which checks itself
 * against the player each frame and applies its configured effect. Awake looks up config data by
 * itemId and caches the box collider and the optional ObstacleAi. The static Create overloads load
 * a prefab asynchronously, allocate it from CachePools and call an Init overload to reset per-use
 * state. Update pulls attracted items toward the player, moves knocked items along their curve,
 * tracks pass-over combos, and then lets CheckHit gate OnHit. OnHit plays sound, applies damage,
 * score, coins or buffs, and usually ends in Remove. Static counters shared by every instance pick
 * the coin and donut sound clips.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class Item : MonoBehaviour 
{
	/// <summary>
	/// 物品的相关定义
	/// </summary>
	public const float MagnetRange = 20f;
	public const float GoldCoinConvertRange = 20f;

	/// <summary>
	/// When set, isFar uses a lag distance of 150 units (30 * 5) instead of 30. It is shared by
	/// every Item.
	/// </summary>
	public static bool VeryFar;
	
	#region
	/// <summary>
	/// Callback for Create. It gets the new Item after its transform and Init are applied, inside
	/// the asynchronous load callback, so it may run after Create has returned.
	/// </summary>
	public delegate void Handle(Item item);

	// The start props, as KupaoModeInfinite names them.
	public enum Types
	{
		Props = (int)ItemDef.Types.InitProp,
	}

	/// <summary>
	/// Ok means the player is still overlapping after a counted hit, so the same contact is not
	/// counted twice. Save means the friendship dialog was already opened for this item.
	/// </summary>
	enum HitTypes
	{
		None,
		Ok,
		Save,
	}
	
	/// <summary>
	/// Pass-over progress for items with over_score_add. Start is set when the player lines up
	/// close in front, Succeed when the player crosses the collider's near face, and Fail when
	/// OnHit runs instead.
	/// </summary>
	enum OverTypes
	{
		None,
		Start,
		Succeed,
		Fail,
	}

	/// <summary>
	/// Arguments for Player.JumpPad when a Magnifier trigger is hit. They are zero by default, and
	/// the map-data Init fills them from jump_pad_jpp.
	/// </summary>
	public struct JumpPadParms
	{
		public Vector3 delta;
		public float height;
		public float duration;


		public JumpPadParms(Vector3 delta, float height, float duration)
		{
			this.delta = delta;
			this.height = height;
			this.duration = duration;
		}
	}
	#endregion

	#region
	const string ComboEventName = "ComboEvent1";
	const float ComboInterval = 0.3f;
	#endregion
	

	/// <summary>
	/// Set on the prefab. If it is 0 or unknown, Awake logs an error and data stays null, and
	/// Update then does nothing for this item.
	/// </summary>
	public int itemId;

	ConfigItemData m_data;
	BoxCollider m_collider;
	ObstacleAi m_oai;

	#region
	JumpPadParms m_jumpPadParms = new JumpPadParms(Vector3.zero, 0, 0);
	#endregion

	/// <summary>
	/// When true, Remove only deactivates the GameObject instead of returning it to CachePools.
	/// </summary>
	bool m_isIntegrated = false;
	HitTypes m_hitType = HitTypes.None;
	OverTypes m_overType = OverTypes.None;
	bool m_isAttracted = false;
	/// <summary>
	/// Set up by SetKnock. Update reads its position each frame and removes the item once its time
	/// reaches 1.
	/// </summary>
	BezierAnimator m_knockAnimator = new BezierAnimator();
	bool m_isKnock = false;

	/// <summary>
	/// The collider may sit on a child, so knock flight, isFar and the obstacle pass check use this
	/// transform. Attraction in Update moves the root transform instead.
	/// </summary>
	public Transform moveTrans
	{
		get { return m_collider.transform; }
	}

	public ConfigItemData data
	{
		get { return m_data; }
	}

    public ItemDef.Types type
    {
        get { return (ItemDef.Types)m_data.type; }
    }

    public ItemDef.SubTypes subType
    {
        get { return (ItemDef.SubTypes)m_data.sub_type; }
    }

	public bool isIntegrated
	{
		get { return m_isIntegrated; }
		set { m_isIntegrated = value; }
	}
	
	public bool isHit
	{
		get { return m_hitType == HitTypes.Ok; }
	}

	/// <summary>
	/// Setting it also sets the ObstacleAi's paused flag to the same value, when the item has an
	/// AI.
	/// </summary>
	public bool isAttracted
	{
		get { return m_isAttracted; }
		set 
		{ 
			m_isAttracted = value; 
			if(m_oai != null)
				m_oai.paused = value;
		}
	}

	public bool isKnock
	{
		get { return m_isKnock; }
	}

    /// <summary>
    /// Compares z only. Example: an item at z 100 and a player at z 131 gives true with range 30,
    /// and false when VeryFar raises the range to 150. Returns false when there is no player.
    /// </summary>
    public bool isFar
    {
        get
        {
            if (Player.Instance == null)
                return false;

            float range = 30f;
            if (VeryFar)
                range = 30 * 5;

            Vector3 pos = Player.Instance.cachedTr.position;
            return pos.z > moveTrans.position.z + range;
        }
    }

	/// <summary>
	/// Compares numeric values as a range, so it relies on Role2 through Role7 being contiguous in
	/// ItemDef.SubTypes.
	/// </summary>
	public bool isFriendship
	{
		get { return type == ItemDef.Types.SceneProp && (int)subType >= (int)ItemDef.SubTypes.Role2 && (int)subType <= (int)ItemDef.SubTypes.Role7; }
	}

	public GameObject colliderGameObject
	{
		get { return m_collider.gameObject; }
	}

	/// <summary>
	/// Turns this component's Update on or off, and sets the ObstacleAi's enabled flag to match.
	/// </summary>
	public bool enabledScripts
	{
		get { return enabled; }
		set
		{
			enabled = value;
			if (m_oai != null)
				m_oai.enabled = value;
		}
	}
	
	/// <summary>
	/// True only when the AI's motion is Forward or Backward. False when there is no AI.
	/// </summary>
	public bool checkMotion
	{
		get { return m_oai == null ? false : m_oai.motionType == ObstacleAi.MotionTypes.Forward || m_oai.motionType == ObstacleAi.MotionTypes.Backward; }
	}

	/// <summary>
	/// Draws the collider's world bounds in orange. The identity matrix is needed because bounds
	/// are already in world space.
	/// </summary>
	void OnDrawGizmos()
    {
      if (m_collider == null)
         return;

      Bounds bds = m_collider.bounds;
      Gizmos.matrix = Matrix4x4.identity;
      Gizmos.color = new Color(1, 0.4f, 0);
      Gizmos.DrawWireCube(bds.center, bds.size);
    }

	/// <summary>
	/// Runs once per instance. Pooled reuse goes through the Init overloads instead. The AI gets a
	/// back reference to this item.
	/// </summary>
	void Awake()
	{
		if (itemId == 0)
		{
			Logger.Error("Item id is 0 by {0}", gameObject.name);
		}
		else
		{
			m_data = ConfigItemDataMgr.Get(itemId);
			if (m_data == null)
			{
				Logger.Error("Item config is null by {0}", gameObject.name);
			}
		}
		// Searched in this object and its children. moveTrans, isFar, CheckHit and Update
		// dereference it without a null check.
		m_collider = Utils.FindComponentInThisOrChildren<BoxCollider>(transform);
		m_oai = Utils.FindComponentInThisOrChildren<ObstacleAi>(transform);
		if (m_oai != null)
			m_oai.item = this;
	}

	void Start()
	{
		
	}

	/// <summary>
	/// Resets per-use state for a fresh use. m_isIntegrated and the collider's shape are left as
	/// they are.
	/// </summary>
	public void Init()
	{
		m_hitType = HitTypes.None;
		m_overType = OverTypes.None;
		m_isAttracted = false;
		m_jumpPadParms = new JumpPadParms(Vector3.zero, 0, 0);
		m_isKnock = false;
		if (m_oai != null)
			m_oai.Init();
	}

	/// <summary>
	/// Create passes the prefab's own Item here, so a pooled instance takes the prefab's starting
	/// state. other.m_oai is only set once other's Awake has run, so when it is null the AI is
	/// looked up in other's hierarchy.
	/// </summary>
	void Init(Item other)
	{
		m_hitType = other.m_hitType;
		m_overType = other.m_overType;
		m_isAttracted = other.m_isAttracted;
		m_jumpPadParms = other.m_jumpPadParms;
		m_isKnock = other.m_isKnock;
		if (m_oai != null)
		{
			if (other.m_oai != null)
			{
				m_oai.Init(other.m_oai);
			}
			else
			{
				m_oai.Init(Utils.FindComponentInThisOrChildren<ObstacleAi>(other.transform));
			}
		}
	}

	/// <summary>
	/// For items placed from map data. The jump pad parameters and the collider's center and size
	/// come from the record rather than the prefab, and the AI is initialised from the same record.
	/// </summary>
	void Init(ConfigMapObjectData cmod)
	{
		m_hitType = HitTypes.None;
		m_overType = OverTypes.None;
		m_isAttracted = false;
		m_jumpPadParms = cmod.fields.jump_pad_jpp;
		m_isKnock = false;
		m_collider.center = cmod.fields.box_collider_center;
		m_collider.size = cmod.fields.box_collider_size;
		if (m_oai != null)
			m_oai.Init(cmod);
	}

    /// <summary>
    /// Attraction and knock movement run before the pass-over check and the hit test, so both of
    /// those see this frame's position.
    /// </summary>
    void Update()
    {
		if (Player.Instance == null || m_data == null)
			return;
		
		if (m_data.attract != 0 && m_isAttracted)
		{
			// Moves straight at the player's center at 1.2 times the player's total speed, but
			// never below 60 units per second. Example: a speed of 40 gives 48, which is raised to
			// 60.
			Vector3 attractForce = Player.Instance.CenterPoint.position - transform.position;
			attractForce.Normalize();
			float totalSpeed = Player.Instance.GetTotalSpeed() * 1.2f;
			totalSpeed = Mathf.Max(totalSpeed, 60);
			transform.position += attractForce * Time.deltaTime * totalSpeed;
		}

		if (m_isKnock)
		{
			m_knockAnimator.Update();
			// The item follows the animator's curve and spins 800 degrees per second on x and
			// negative y until the curve time reaches 1.
			moveTrans.position = m_knockAnimator.deltaPosition;
			float deg = Time.deltaTime * 800;
			moveTrans.Rotate(deg, -deg, 0);
			if (m_knockAnimator.time >= 1)
			{
				Remove();
			}
		}

		#region
		// Runs only for items with over_score_add while the run has not ended. None becomes Start
		// when the collider is within 1.5 units of the player on x and its near face is ahead by
		// less than 10 units, with the player neither jumping nor on a jump pad.
		KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
		if (m_data.over_score_add != 0 && !km.isEnd)
		{
			if (m_overType == OverTypes.None)
			{
				Bounds bds = m_collider.bounds;
				Vector3 bc = bds.center;
				if (Mathf.Abs(bc.x - Player.Instance.cachedTr.position.x) < 1.5f)
				{
                    Bounds bdsWorld = m_collider.bounds;
                    if (bdsWorld.min.z > Player.Instance.cachedTr.position.z)
					{
                        if (bdsWorld.min.z - 10 < Player.Instance.cachedTr.position.z && !Player.Instance.isJump && !Player.Instance.isJumpPad)
						{
							m_overType = OverTypes.Start;
						}
					}
				}
			}
			else if (m_overType == OverTypes.Start)
			{
				Vector3 pos = Player.Instance.cachedTr.position;
				// If OnHit has not set Fail first, crossing the near face counts as a clean pass.
				// It awards combo score and a buff, increases numOvers and plays the fever sound.
				if (pos.z > m_collider.bounds.min.z)
				{
					DoComboAndScoreByOver();
					Player.Instance.AddBuff(10001);
					Singleton<KupaoData>.Instance.numOvers++;
					m_overType = OverTypes.Succeed;
					SoundManager.PlayAudio("player_fever");
				}
			}
		}
		#endregion
		
		if (CheckHit())
		{
			OnHit();
		}
    }

	/// <summary>
	/// While the state is Ok, this keeps returning false until the bounds separate, then resets, so
	/// one contact gives one OnHit. It ignores items more than 25 units ahead, knocked items and
	/// items that do not overlap. A success sets Ok.
	/// </summary>
	bool CheckHit()
	{
		if (m_hitType == HitTypes.Ok)
		{
			Bounds bds = m_collider.bounds;
			if (bds.Intersects(Player.Instance.bounds))
				return false;

			m_hitType = HitTypes.None;
		}
		
		Vector3 worldPos = m_collider.transform.position;
		if (worldPos.z - Player.Instance.transform.position.z > 25)
			return false;

		if (m_isKnock)
			return false;
		
		if (!m_collider.bounds.Intersects(Player.Instance.bounds))
			return false;

		// With the 2 bit set in hit_flags, a rolling player does not hit this item.
		if ((m_data.hit_flags & 2) != 0 && Player.Instance.isRoll)
			return false;

		if (type == ItemDef.Types.Obstacle)
		{
			// Obstacles are skipped under Stealth, for one particular item id under Propeller, and
			// once the player's z is past the obstacle.
			if (Player.Instance.HasBuffs(Buff.Types.Stealth))
				return false;

			if (Player.Instance.HasBuffs(Buff.Types.Propeller) && m_data.id == 14097)
				return false;

			Vector3 pos = Player.Instance.cachedTr.position;
			if (pos.z > moveTrans.position.z)
			{
				return false;
			}
		}
        else if (type == ItemDef.Types.SceneProp && isFriendship)
        {
			// 任务模式结算时友情角色无效
        	KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
			if (km.type == IKupaoMode.Types.Task && km.isEnd)
				return false;

			// An unowned role whose save_flag is 1 pauses the mode and opens the friendship dialog
			// only once (state Save), and it never counts as a hit. Owned roles fall through to a
			// normal hit.
			int roleTypeId = ItemDef.RoleTypeToId(subType);
        	PlayerData pd = GameData.FindPlayer(roleTypeId);
			if (pd == null && ConfigPlayerDataMgr.Get(roleTypeId).save_flag == 1)
			{
				if (m_hitType != HitTypes.Save)
				{
					km.Pause(true, true);
					SingletonWindow<HUDWindow>.Instance.OpenFriendShipDialog(roleTypeId, m_data.id);
                    m_hitType = HitTypes.Save;
				}
				return false;
			}
        }

		m_hitType = HitTypes.Ok;
		return true;
	}

	/// <summary>
	/// Hitting a pass-over item marks it Fail and clears that combo chain. Effects play at the
	/// player's center point, not at the item.
	/// </summary>
	void OnHit()
	{
		if (m_data.over_score_add != 0)
		{
			m_overType = OverTypes.Fail;
			Singleton<KupaoData>.Instance.comboParms2.Clear();
		}
		Transform centerPoint = Player.Instance.CenterPoint;
		OnHitSoundFx(centerPoint.position);
		OnHitEvent();
        OnHitEffect(centerPoint.position);
		OnHitUIEffect(centerPoint.position);
        OnHitPickupEffect(centerPoint.position);
	}

	/// <summary>
	/// Loads asynchronously. The pooled effect goes to the position captured at hit time and
	/// returns to the pool after 1.5 seconds.
	/// </summary>
	void OnHitEffect(Vector3 effectPos)
    {
    	if (string.IsNullOrEmpty(m_data.hit_effect))
			return;
		Singleton<AssetMgr>.Instance.LoadEffect(m_data.hit_effect, prefab => 
        {
			GameObject gb = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects2);
			gb.transform.position = effectPos;
			gb.transform.rotation = Quaternion.identity;
			gb.transform.localScale = Vector3.one;
			Utils.BindAutoFreePools(gb, 1.5f);
		});
    }

	void OnHitUIEffect(Vector3 effectPos)
	{
		if (string.IsNullOrEmpty(m_data.hit_ui_effect))
			return;
		
		LoadUIEffect(m_data.hit_ui_effect, 3);
	}

     void OnHitPickupEffect(Vector3 effectPos)
     {

     }

	//金币和甜甜圈声音处理
	static int _doughnutSndPlayContinuousCnt = 0;
	static int _doughnutSndPlayCnt = 0;
	static float _lastDoughnutSndPlayTime = 0f;
	/// <summary>
	/// Picks one of eight numbered clips based on the time since the last play, using static state
	/// shared by every Item. Under 0.05 s the request is dropped without refreshing the timestamp.
	/// Under 0.5 s the continuous count rises and caps at 8. Otherwise the spaced count cycles from
	/// 1 to 8 and back to 1. Each branch resets the other counter.
	/// </summary>
	private void _PlayGetDoughnutSnd()
	{
		float currentTime = Time.time;
		float deltaTime = currentTime - _lastDoughnutSndPlayTime;
		if (deltaTime < 0.05f)
		{
			//间隔小于0.05秒直接忽略掉此次请求
		}
		else if(deltaTime < 0.5f)
		{
			_doughnutSndPlayContinuousCnt++;
			_lastDoughnutSndPlayTime = Time.time;
			if (_doughnutSndPlayContinuousCnt > 8)
			{
				_doughnutSndPlayContinuousCnt = 8;
			}
			SoundManager.PlayAudioNormally(string.Format("get_doughnut{0:d}", _doughnutSndPlayContinuousCnt));
			_doughnutSndPlayCnt = 0;
		}
		else
		{
			_lastDoughnutSndPlayTime = Time.time;
			_doughnutSndPlayCnt++;
			if (_doughnutSndPlayCnt > 8)
			{
				_doughnutSndPlayCnt = 1;
			}
			SoundManager.PlayAudioNormally(string.Format("get_doughnut{0:d}", _doughnutSndPlayCnt));
			_doughnutSndPlayContinuousCnt = 0;
		}
	}
	static int _goldSndPlayContinuousCnt = 0;
	static int _goldSndPlayCnt = 0;
	static float _lastGoldSndPlayTime = 0f;
	/// <summary>
	/// Uses the same scheme as the donut sound with its own counters, except that a gap of exactly
	/// 0.5 s still counts as continuous. Example: after a long pause, pickups at 10.0, 10.2 and
	/// 10.4 s play gold1 (spaced), then gold1 and gold2 (continuous).
	/// </summary>
	private void _PlayGetGoldSnd()
	{		
		float currentTime = Time.time;
		float deltaTime = currentTime - _lastGoldSndPlayTime;
		if (deltaTime < 0.05f)
		{
			//间隔小于0.05秒直接忽略掉此次请求
			//有个比较有用的运用，因为原本设计中播放金币声音取决于Player收集的金币的总的数量，如果用此方法，可以保证一个节点只会产生一个声音效果
		}
		else if(deltaTime <= 0.5f)
		{
			_goldSndPlayContinuousCnt++;
			//刷新上次播放时间
			_lastGoldSndPlayTime = Time.time;
			//最大增量上限
			if (_goldSndPlayContinuousCnt > 8)
			{
				_goldSndPlayContinuousCnt = 8;
			}

			SoundManager.PlayAudioNormally(string.Format("get_gold{0:d}", _goldSndPlayContinuousCnt));
			//重置间断持续播放计数（大的）
			_goldSndPlayCnt = 0;
		}
		else
		{
			//刷新上次播放时间
			_lastGoldSndPlayTime = Time.time;
			//间隔增量，并在1-8之间循环
			_goldSndPlayCnt++;
			if (_goldSndPlayCnt > 8)
			{
				//循环
				_goldSndPlayCnt = 1;
			}

			SoundManager.PlayAudioNormally(string.Format("get_gold{0:d}", _goldSndPlayCnt));
			//重置连续播放计数（小的）
			_goldSndPlayContinuousCnt = 0;
		}
	}

	/// <summary>
	/// Only scene props and obstacles make a sound here. Obstacles with detailtype 2 stay silent.
	/// </summary>
	void OnHitSoundFx(Vector3 effectPos)
    {
		switch(type)
		{
			case ItemDef.Types.SceneProp:
				PlayScenePropSnd();
				break;
			case ItemDef.Types.Obstacle:
				if (m_data.detailtype != 2 /*噴水*/) {
					PlayHitObstacleSnd();
				}
				break;
		}
    }

	/// <summary>
	/// Only for hit_flags exactly 36 or 37, the alternate hurt clip plays when the player holds any
	/// buff in the listed inclusive id ranges. Every other case plays the plain hurt clip.
	/// </summary>
	private void PlayHitObstacleSnd()
	{
		if ( ( m_data.hit_flags == 36 ) || 
		     ( m_data.hit_flags == 37 ) )
		{
			bool found = false;
			found = FindBuff(10000, 10003) ||
					FindBuff(10010, 10040) ||
					FindBuff(12001, 12011) ||
					FindBuff(15001, 15010) ||
					FindBuff(16001, 16003);
			if (found)
			{
				SoundManager.PlayAudio("player_hurt2");
			}
			else
			{
				SoundManager.PlayAudio("player_hurt");
			}
		}
		else
		{
			SoundManager.PlayAudio("player_hurt");
		}
	}

	/// <summary>
	/// Both ends are inclusive. Returns false when begin_id is greater than end_id.
	/// </summary>
	private bool FindBuff(int begin_id, int end_id)
	{
		for (int id = begin_id; id <= end_id; ++id) 
		{
			if (Player.Instance.HasBuff (id))
				return true;
		}
		return false;
	}

    void PlayScenePropSnd()
    {
		switch (subType)
		{
			case ItemDef.SubTypes.Donut:
			case ItemDef.SubTypes.DonutBig: //甜甜圈1和甜甜圈2 声音
			{
				_PlayGetDoughnutSnd();
				break;
			}
			case ItemDef.SubTypes.GoldCoin: //金币1和金币2 声音
			case ItemDef.SubTypes.GoldCoinBig:
			{			
				_PlayGetGoldSnd();
				break;
			}
			case ItemDef.SubTypes.MagicLamp:
				SoundManager.PlayAudio("get_lamp");
				break;
			case ItemDef.SubTypes.OilBox:
				SoundManager.PlayAudio("get_oil");
				break;
			default:
				SoundManager.PlayAudio("get_item");
				break;
		}
   	}

    /// <summary>
    /// Returns whether the player is dead afterwards. It returns false early when there is no
    /// player, the player is dead, the mode has ended or the HUD is transitioning. Avoid-injury and
    /// shield both absorb the whole hit. With the 32 bit set, the item is knocked away, and under a
    /// shield one charge is spent only in that case.
    /// </summary>
    public static bool Damage(int damage, bool addGodBuff = true, Item item = null)
    {
		if (Player.Instance == null || Player.Instance.isDead)
           return false;
		
		KupaoModeInfinite km = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
		if (km.isEnd)
			return false;

		if (SingletonWindow<HUDWindow>.Instance.isTransition)
			return false;

		if (Player.Instance.avoidInjury)
		{
			if (item != null && (item.data.hit_flags & 32) != 0)
			{
				item.SetKnock();
			}
			return false;
		}

		if (Player.Instance.hasShield)
		{
			if (item != null && (item.data.hit_flags & 32) != 0)
			{
				item.SetKnock();
				Player.Instance.AddShield(-1);
			}
			return false;
		}

		// Only one reaction plays, checked in the order of bits 32, 64 and 128.
		if (item != null)
		{
			if ((item.data.hit_flags & 32) != 0)
			{
				Player.Instance.Hit();
			}
			else if ((item.data.hit_flags & 64) != 0)
			{
			    Player.Instance.Turn();
			}
			else if ((item.data.hit_flags & 128) != 0)
			{
			    Player.Instance.Spray();
			}
		}

        // A zero damage skips the HP change, the God buff, the warning and the vibration, but the
        // reaction above still plays. The God buff is only added if the player survives and
        // addGodBuff is set.
        if (damage != 0)
		{
            Player.Instance.playerInfo.AddHp(damage);

            if (!Player.Instance.isDead)
            {
                if (addGodBuff)
                    Player.Instance.AddBuff(Buff.Types.God, 1);
            }
			
			SingletonWindow<HUDWindow>.Instance.warningTime = 1.5f;
			SoundManager.Vibrate();
        }
		return Player.Instance.isDead;
    }

    /// <summary>
    /// Places the pooled effect at the origin on the Effects layer and frees it after delay
    /// seconds. A null or empty name does nothing.
    /// </summary>
    public static void LoadUIEffect(string effect, float delay)
    {
        if (string.IsNullOrEmpty(effect))
            return;
        Singleton<AssetMgr>.Instance.LoadEffect(effect, prefab =>
        {
            GameObject gb = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
            gb.transform.position = Vector3.zero;
            gb.transform.rotation = Quaternion.identity;
            gb.transform.localScale = Vector3.one;
            Utils.BindAutoFreePools(gb, delay);
        });
    }

	/// <summary>
	/// Applies the effect by item type, then removes the item unless it was knocked or the 1 bit in
	/// hit_flags keeps it.
	/// </summary>
	void OnHitEvent()
	{
		if (type == ItemDef.Types.Obstacle)
	    {
            // If Damage reports death, the method returns here, so no buffs are added and the item
            // is not removed.
            if (Damage(m_data.hp_add, (m_data.hit_flags & 4) != 0, this))
                return;

	        for (int j = 0; j < m_data.buffs.Length; j++)
	        {
	            if (m_data.buffs[j] != 0)
	                Player.Instance.AddBuff(m_data.buffs[j]);
	        }
	    }
		else if (type == ItemDef.Types.Trigger)
		{
            // HpExtra and EnergyFill only set a transmit target on Terrain scenes, and Magnet only
            // acts in Boss scenes.
            if (subType == ItemDef.SubTypes.HpExtra)
            {
                if (Singleton<SceneHelper>.Instance.scene.type == SceneController.Types.Terrain)
                {
					Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = IKupaoMode.TransmitTypes.Boss;
                }
            }
            else  if (subType == ItemDef.SubTypes.EnergyFill)
            {
                if (Singleton<SceneHelper>.Instance.scene.type == SceneController.Types.Terrain)
                {
                      Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = IKupaoMode.TransmitTypes.Rainbow;
                }
            }
			else if (subType == ItemDef.SubTypes.Magnet)
            {
                if (Singleton<SceneHelper>.Instance.scene.type == SceneController.Types.Boss)
                {
                    BossController.Instance.SetBossAttack();
                }
            }
            else if (subType == ItemDef.SubTypes.Propeller)
            {
                SceneController scene = Singleton<SceneHelper>.Instance.scene;
                PieceController pc = scene.FindByPos(Player.Instance.cachedTr.position);
                if (pc != null)
                    Skyboxes.Instance.ActiveSkybox(pc.data.skybox);
            }
			else if (subType == ItemDef.SubTypes.Shield)
			{
                SingletonWindow<HUDWindow>.Instance.OpenQTE();
			}
			else if (subType == ItemDef.SubTypes.Magnifier)
			{
			    Player.Instance.JumpPad(Player.Instance.cachedTr.position, m_jumpPadParms);
			}
        }
        else if (type == ItemDef.Types.SceneProp)
        {
        	// For friendship props, every reward below is multiplied by the owned role's level, or
        	// by 1 when the role is not owned.
        	int multiplier = 1;
			if (isFriendship)
			{
				// 友情刷新计算
				int roleTypeId = ItemDef.RoleTypeToId(subType);
				PlayerData pd = GameData.FindPlayer(roleTypeId);
				if (GameData.HasPlayer(roleTypeId))
				{
					multiplier = pd.level;
				}
				else
				{
					multiplier = 1;
				}

				// 特效提示
				Singleton<AssetMgr>.Instance.LoadEffect("ui_jjcg_effect001", prefab =>
				{
					GameObject gb = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
					Utils.BindAutoFreePools(gb, 3);
				});
			}
        	
            if (m_data.score_add != 0)
            {
                int more = 0;
                // Example: score_add 10, a scoreAdd buff of 0.5, no 8 bit and level 3 give more =
                // 5 and a score of (10 + 5) * 3 = 45.
                if ((m_data.hit_flags & 8) != 0)
                    more = Player.Instance.lvData.point;
                more += (int)(m_data.score_add * Singleton<KupaoData>.Instance.buffParms.scoreAdd);
                DoScore((m_data.score_add + more) * multiplier);
            }

            if (m_data.gold_add != 0)
            {
                // Truncated. Example: gold_add 10 with coinsAdd 0.25 gives more = 2, so 12 coins
                // before the multiplier.
                int more = (int)(m_data.gold_add * Singleton<KupaoData>.Instance.buffParms.coinsAdd);
				Player.Instance.playerInfo.AddCoins((m_data.gold_add + more) * multiplier);
            }

            if (m_data.energy_add != 0)
            {
                // Energy is only added when the skill at UI slot 0 reports isEnd.
                if (Player.Instance.FindSkillByUIPosMaxLv(0).isEnd)
                {
                    Player.Instance.playerInfo.AddEnergy(m_data.energy_add * multiplier);
                }
            }

            if (m_data.hp_add != 0)
            {
				Player.Instance.playerInfo.AddHp(m_data.hp_add * multiplier);

				Utils.CreateHUDText(Player.Instance.cachedTr.position + Vector3.up * 4 ,
					                m_data.hp_add * multiplier,
				                    Color.white);
			}

            // With the 16 bit set, buffs come from the strengthen table for this item at the
            // current base role's level instead of from the item's own list. Missing data adds
            // nothing.
            if ((m_data.hit_flags & 16) != 0)
            {
                int lv = GameData.GetPropStrengthenLv(m_data.id, Player.Instance.baseId);
                ConfigStrengthenData csd = ConfigStrengthenDataMgr.GetStrengthenData(m_data.id, lv, Player.Instance.baseId);
                if (csd != null)
                {
                    for (int i = 0; i < csd.buff_id.Length; i++)
                    {
                        Player.Instance.AddBuff(csd.buff_id[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_data.buffs.Length; i++)
                {
                    Player.Instance.AddBuff(m_data.buffs[i]);
                }
            }
            Singleton<KupaoData>.Instance.AddItems(m_data.id, 1);
        }

        if (!m_isKnock)
        {
            if ((m_data.hit_flags & 1) == 0)
				Remove();
        }
	}

	/// <summary>
	/// Sets four curve points from the current position. x is scaled by 3 and 4, so items
	/// off-centre fly outward and one at x 0 stays centred. Example: a start of (2, 0, 50) gives
	/// (6, 30, 130), (8, 80, 250) and an end of (8, 80, 170).
	/// </summary>
	void SetKnock()
	{
		float d = 120;
		float d2 = d * 2 / 3;
		Vector3 pos0 = moveTrans.position;
		Vector3 pos1 = new Vector3(pos0.x * 3, pos0.y + 30, pos0.z + d2);
		Vector3 pos2 = new Vector3(pos0.x * 4, pos0.y + 80, pos0.z + d + d2);
		Vector3 pos3 = new Vector3(pos2.x, pos2.y, pos0.z + d);
		m_knockAnimator.SetParms(pos0, pos1, pos2, pos3, 3f);

		m_isKnock = true;
	}

	/// <summary>
	/// A zero score is ignored. The HUD number uses the item's horizontal screen position and the
	/// combo position's height plus 0.2, and it only appears when score_hud is nonzero.
	/// </summary>
	void DoScore(int score)
	{
		if (score == 0)
			return;
		
		Player.Instance.playerInfo.AddScore(score);
        
		if (m_data.score_hud == 0)
			return;

		Vector3 sp = SingletonWindow<HUDWindow>.Instance.comboPosition;
		sp.x = Utils.WorldToNGUI(moveTrans.position).x;
		sp.y += 0.2f;
		Utils.CreateHUDTextNGUI(sp, score, Color.white, 0);
	}

	/// <summary>
	/// Example: a combo value of 4 and over_score_add 50 give (4 - 1) * 0.1 * 50 = 15. A value of 1
	/// gives 0.
	/// </summary>
	int GetComboScoreByOver()
	{
		float score = (Singleton<KupaoData>.Instance.comboParms2.val - 1) * 0.1f * m_data.over_score_add;
		return (int)score;
	}

	/// <summary>
	/// DoCombo runs first, so the bonus uses the updated chain value. The fever voice plays only
	/// when the chain is exactly 5.
	/// </summary>
	void DoComboAndScoreByOver()
	{
		DoCombo(Singleton<KupaoData>.Instance.comboParms2, 2, 3f, GetComboScoreByOver);
		DoScore(m_data.over_score_add + GetComboScoreByOver() + (int)Singleton<KupaoData>.Instance.buffParms.overCoins);
		if (Singleton<KupaoData>.Instance.comboParms2.val == 5)
            Player.Instance.PlayFeverVoice();
	}

	/// <summary>
	/// A call within interval seconds of the last one increments val, otherwise val restarts at 1,
	/// and the time is always refreshed. Example with interval 3: events at 10, 12 and 16 give 1,
	/// then 2 (shown once comboMin is 2), then 1.
	/// </summary>
	static void DoCombo(KupaoData.ComboParms cp, int comboMin, float interval, System.Func<int> scoreHandle)
	{
		float currentTime = Time.time;
		float delta = currentTime - cp.time;
		cp.time = currentTime;
		if (delta < interval)
		{
			cp.val++;
			if (cp.val >= comboMin)
			{
				int score = scoreHandle();
				SingletonWindow<HUDWindow>.Instance.ShowCombo(cp.val, score);
			}
		}
		else
		{
			cp.val = 1;
		}
	}

	/// <summary>
	/// attract is a bit mask. Returns true when any of the given bits is set.
	/// </summary>
	public bool IsAttract(int bit)
	{
        return (m_data.attract & bit) != 0;
	}

	/// <summary>
	/// Spawns the converted item at each configured offset with uniform scale, then removes this
	/// item at once. The spawns appear later because Create loads asynchronously. A single spawn
	/// inherits this item's AI origin.
	/// </summary>
	public void SetGoldCoinConvert()
	{
		if (m_data.conv_id == 0)
			return;

		ConfigItemConvData con = ConfigItemConvDataMgr.Get(m_data.conv_id);
		List<Vector3> posList = con.GetConvPosList();

		Vector3 scale = new Vector3(con.scale, con.scale, con.scale);
		for (int i = 0; i < posList.Count; i++)
		{
			Vector3 pos = transform.position + posList[i];
			Create(con.item_id, transform.parent, pos, transform.rotation, scale, 
				item =>
				{
					if (posList.Count == 1 && item.m_oai != null && m_oai != null)
						item.m_oai.originPos = m_oai.originPos;
				});
		}
        Remove();
	}
	
	public void Remove()
	{
		if (m_isIntegrated)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Singleton<CachePools>.Instance.Free<Item>(this);
        }
	}

	#region Create
	static bool CheckDynamicObject(ref ConfigItemData cid)
    {
        return true;
    }

    /// <summary>
    /// Returns true once the load is requested, not when the item exists.
    /// </summary>
    static bool Create(ConfigItemData cid, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Handle handle = null)
    {
		if (cid == null)
		{
			return false;
		}
		Singleton<AssetMgr>.Instance.LoadItem(cid.model,
		                                      prefab =>
		{
			Item obj = Singleton<CachePools>.Instance.Alloc<Item>(prefab, parent);
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.transform.localScale = scale;

			obj.Init(prefab.GetComponent<Item>());
			if (handle != null)
				handle(obj);
		});
        return true;
    }
    
    public static bool Create(int itemId, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Handle handle = null)
    {
		ConfigItemData cid = ConfigItemDataMgr.Get(itemId);
		if (cid == null)
		{
			return false;
		}
		
        return Create(cid, parent, pos, rot, scale, handle);
    }

    public static bool Create(ItemDef.Types type, ItemDef.SubTypes subType, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Handle handle = null)
    {
		//根据type和subType生产一个Item
        ConfigItemData cid = ConfigItemDataMgr.Get(type, subType);
		if (cid == null)
		{
			return false;
		}
		
        return Create(cid, parent, pos, rot, scale, handle);
    }
	
	/// <summary>
	/// Builds one item at the record's local transform, plus one extra copy per inst_coords entry
	/// with the same rotation, scale and Init. handle receives only the first item.
	/// </summary>
	public static bool Create(ConfigMapObjectData cmod, Transform parent, Handle handle = null)
	{
		//单个Item的创建
		ConfigItemData cid = ConfigItemDataMgr.Get(cmod.item_id);
		if (cid == null)
		{
			return false;
		}
		
		if (!CheckDynamicObject(ref cid))
        {
            return false;
        }
		Singleton<AssetMgr>.Instance.LoadItem(cid.model,
            prefab =>
            {
                Item obj = Singleton<CachePools>.Instance.Alloc<Item>(prefab, parent);
                obj.transform.localPosition = cmod.fields.trans_pos;
                obj.transform.localRotation = cmod.fields.trans_rot;
                obj.transform.localScale = cmod.fields.trans_scale;
				
                obj.Init(cmod);

                Vector3[] positionArray = cmod.fields.inst_coords;
                if (positionArray != null)
                {
                    for (int i = 0; i < positionArray.Length; i++)
                    {
                        Item obj2 = Singleton<CachePools>.Instance.Alloc<Item>(prefab, parent);
                        obj2.transform.localPosition = positionArray[i];
                        obj2.transform.localRotation = cmod.fields.trans_rot;
                        obj2.transform.localScale = cmod.fields.trans_scale;
						
						obj2.Init(cmod);
                    }
                }

                if (handle != null)
                    handle(obj);
            });
        return true;
	}
	#endregion
}
