/*
 * Base class for timed player effects built from a configured buff id. Create picks a subclass
 * from the id's hundreds part. Start sets the timer, loads an optional looping sound, plays a
 * voice line, attaches a pooled visual effect and calls OnStart. OnUpdate counts the timer down
 * each frame and restarts it once per stacked overlap layer before calling End, which runs OnEnd
 * and queues follow-up buffs on the player. Destroy ends a still-running buff, returns its effect
 * to CachePools and removes its sound, while a static list tracks every buff sound so
 * ClearBuffAudio can stop them together.
 */
using UnityEngine;
using System.Collections.Generic;

public class Buff
{
	/// <summary>
	/// Each value is a buff id divided by 100, so id 14097 maps to Accel (140).
	/// </summary>
	public enum Types
	{
		None						= 0,

		// 战斗辅助
		Propeller					= 100,
		Magnet						= 110,
		Shield						= 120,
		Stealth						= 130,
		Accel						= 140,
		Zoom						= 150,
		God							= 160,
		ScoreAdd					= 170,
		GoldCoinAdd					= 180,
		ScenePropConverter			= 190,
		ObstacleConverter			= 200,
		ThrowCoins					= 210,
		WaterWall					= 220,

		// 生存能力
		Revive						= 230,
		HpExtra						= 240,
		EnergyFill					= 250,
		HpAdd						= 260,
		HpAddCycle					= 270,

		// 其他
		SpeedMaxAdd					= 280,
		SkillTimeAdd				= 290,
		OverCoinsAdd				= 300,

		// boss
		ScoreAdd2					= 310,
		CoinsAdd2					= 320,

		BossSpaceAdjust				= 330,
	}

	public enum OverlapFlags
	{
		// Apart from Alone, so that Player.AddBuff still lets an Alone buff replace the one it finds.
		None				= -1,
		Alone				= 0,		// 独占
		Replace				= 1,		// 替换
		Overlap				= 2,		// 叠加
	}

	/// <summary>
	/// Chooses which player transform the effect is parented to in Start; any other configured
	/// value falls back to RoleCenter.
	/// </summary>
	public enum EffectPosTypes
	{
		RoleCenter			= 1,
		TransCenter			= 2,
		BoneHead			= 3,
	}

	protected int m_buffId;
	protected ConfigBuffData m_data;
	/// <summary>
	/// Seconds left in the current layer; zero or less means the buff has ended.
	/// </summary>
	protected float m_remainSeconds;
	/// <summary>
	/// Stacked layers beyond the first; each one adds another full Duration and another multiple of
	/// the configured value.
	/// </summary>
	protected int m_overlapLayers;
	/// <summary>
	/// Seconds added on top of the configured duration.
	/// </summary>
	protected float m_overlapTimes;
	protected GameObject m_effect;
	protected Player m_player;
	protected AudioSource m_audioSource;
	/// <summary>
	/// Shared by all buffs so ClearBuffAudio can stop every looping buff sound at once.
	/// </summary>
	protected static List<AudioSource> s_buff_audio_source_list = new List<AudioSource>();

	public Buff(int buffId)
	{
		this.m_buffId = buffId;
		this.m_data = ConfigBuffDataMgr.Get(buffId);
		this.m_player = Player.Instance;
	}

	/// <summary>
	/// Stops each tracked sound that still exists, then empties the list without destroying the
	/// sound objects.
	/// </summary>
	public static void ClearBuffAudio()
	{
		for (int i = 0; i < s_buff_audio_source_list.Count; i++)
		{
			AudioSource s = s_buff_audio_source_list[i];
			if (s != null)
			{
				s_buff_audio_source_list[i].Stop();
			}
		}
		s_buff_audio_source_list.Clear();
	}

	public int buffId { get { return m_buffId; } }
	/// <summary>
	/// Hundreds part of the id, e.g. 14097 / 100 = 140, Accel.
	/// </summary>
	public Types type { get { return (Types)(m_buffId / 100); } }
	/// <summary>
	/// Last two digits of the id, e.g. 14097 % 100 = 97.
	/// </summary>
	public int level { get { return m_buffId % 100; } }
	public OverlapFlags overlapFlags { get { return (OverlapFlags)m_data.overlap; } }
	/// <summary>
	/// Configured value scaled by the stack count: value 2 with one overlap layer gives 2 * (1 + 1)
	/// = 4.
	/// </summary>
	public float value { get { return m_data.value * (m_overlapLayers + 1); } }
	public ConfigBuffData data { get { return m_data; } }
	public float remainSeconds { get { return m_remainSeconds; } }
	public int overlapLayers { get { return m_overlapLayers; } set { m_overlapLayers = value; } }
	public float overlapTimes 
	{
		get { return m_overlapTimes; }
		set 
		{
			// While the buff runs, the remaining time shifts by the change, e.g. 3 s left, old 0,
			// new 5 gives 8 s; before Start only the stored value changes, and Duration picks it
			// up later.
			if (m_remainSeconds > 0f)
			{
				m_remainSeconds += (value - m_overlapTimes);
			}
			m_overlapTimes = value;
		}
	}
	public bool isEnd { get { return m_remainSeconds <= 0f; } }
	public float Duration 
	{ 
		get 
		{
			// Configured duration plus any clothing bonus plus the overlap extension.
			return m_data.duration + DurationAdd() + m_overlapTimes;
		} 
	}

	public T To<T>() where T : Buff
	{
		// Returns null when this buff is not a T.
		return this as T;
	}

	///////////////////////////////////////////////////////////////////
	
	public void Start()
	{
		m_remainSeconds = Duration;
		// The 0.1 s floor keeps isEnd false during OnStart, so OnStart still applies its effect
		// even for a zero or negative duration.
		m_remainSeconds = System.Math.Max(m_remainSeconds, 0.1f);
		if (!string.IsNullOrEmpty(m_data.snd))
		{
			// The source is created in the load callback, and SetSndEffect in OnStart plays it
			// only if it already exists by then.
			if (m_audioSource == null)
			{
				Singleton<AssetMgr>.Instance.LoadSound(m_data.snd, delegate(AudioClip clip)
				{
					m_audioSource = new GameObject(m_data.snd).AddComponent<AudioSource>();
					m_audioSource.transform.parent	= SoundManager.Instance.transform;
					m_audioSource.transform.localPosition = Vector3.zero;
					m_audioSource.playOnAwake = false;
					m_audioSource.loop = true;
					m_audioSource.clip = clip;
					s_buff_audio_source_list.Add(m_audioSource);
				});
			}
		}

		if (!string.IsNullOrEmpty(m_data.voice))
		{
			// The voice name is the player's lowercased eng_name, an underscore, then the
			// configured voice.
			SoundManager.PlayVoice(string.Format("{0}_{1}", Player.Instance.data.eng_name.ToLower(), m_data.voice));
		}

		if (!string.IsNullOrEmpty(m_data.effect))
		{
			Singleton<AssetMgr>.Instance.LoadEffect(m_data.effect, delegate(GameObject prefab)
			{
				// If the buff ended before the effect finished loading, nothing is allocated.
				if (this.isEnd)
					return;

				if (prefab != null)
				{
					switch ((EffectPosTypes)m_data.effect_pos)
					{
						default:
						case EffectPosTypes.RoleCenter:
							m_effect = Singleton<CachePools>.Instance.Alloc(prefab, this.m_player.CenterPoint);
							break;
						case EffectPosTypes.TransCenter:
							m_effect = Singleton<CachePools>.Instance.Alloc(prefab, this.m_player.cachedTr);
							break;
						case EffectPosTypes.BoneHead:
							m_effect = Singleton<CachePools>.Instance.Alloc(prefab, this.m_player.HeadPoint);
							break;
					}
					// Resetting the local transform places the pooled object exactly on the chosen
					// anchor.
					m_effect.transform.localPosition = Vector3.zero;
					m_effect.transform.localRotation = Quaternion.identity;
					m_effect.transform.localScale = Vector3.one;
					Utils.PlayEffect(m_effect, true);
				}
			}, false);
		}
		
		OnStart();
	}

	protected void End()
	{
		// OnEnd runs before the timer is zeroed; afterwards isEnd is true, so Destroy will not end
		// the buff a second time.
		OnEnd();
		m_remainSeconds = 0f;

		for (int i = 0; i < data.end_buffs.Length; i++)
		{
			// Each configured follow-up buff is handed to the player through AddLateBuff.
			m_player.AddLateBuff(data.end_buffs[i]);
		}
	}

	public void Destroy()
	{
		// A buff removed early still runs End, so subclasses undo their changes and follow-up
		// buffs are queued.
		if (!isEnd)
			End();

		if (m_effect != null)
		{
			Singleton<CachePools>.Instance.Free(m_effect);
			m_effect = null;
		}

		if (m_audioSource != null)
		{
			// Removed from the shared list first so ClearBuffAudio no longer touches it.
			s_buff_audio_source_list.Remove(m_audioSource);
			m_audioSource.Stop();
			GameObject.Destroy(m_audioSource.gameObject);
			m_audioSource = null;
		}
	}

	public virtual void OnUpdate()
	{
		if (m_remainSeconds > 0f)
		{
			m_remainSeconds -= Time.deltaTime;
			m_remainSeconds = System.Math.Max(m_remainSeconds, 0f);
			if (m_remainSeconds <= 0f)
			{
				// Each stacked layer restarts a full Duration, e.g. two layers with Duration 5
				// keep the buff alive for 15 s before End.
				if (m_overlapLayers > 0)
				{
					m_overlapLayers--;
					m_remainSeconds = Duration;
				}
				else
				{
					End();
				}
			}
		}
	}

	///////////////////////////////////////////////////////////////////

	protected virtual void OnStart()
	{
		if (isEnd)
			return;

		SetCameraEffect(true);
		SetSndEffect(true);
	}

	protected virtual void OnEnd()
	{
		Utils.PlayEffect(m_effect, false);
		SetCameraEffect(false);
		SetSndEffect(false);
	}

	// 部分技能会因为某个装扮的属性而拓展时间
	protected virtual float DurationAdd()
	{
		// The bonus applies only when bit 0 of the configured flags is set and the player's
		// clothes have the SkillAdd property.
		if ((m_data.flags & (1 << 0)) == 0 || !m_player.clothesData.HasProps(ClothesProps.Props_SkillAdd))
			return 0f;

		return m_player.clothesData.GetProps(ClothesProps.Props_SkillAdd);
	}

	protected void SetSndEffect(bool active)
	{
		if (m_audioSource != null)
		{
			if (active)
			{
				if (SoundManager.AudioEnable)
					m_audioSource.Play();
			}
			else
			{
				// Turning the sound off also destroys its game object.
				m_audioSource.Stop();
				GameObject.Destroy(m_audioSource.gameObject);
			}
		}
	}

	protected void SetCameraEffect(bool change)
	{
		// camera_effect names a camera state that is pushed on start and popped by the same name
		// on end.
		if (string.IsNullOrEmpty(m_data.camera_effect))
			return;

		if (change)
			CameraController.Instance.PushState(m_data.camera_effect, false);
		else
			CameraController.Instance.PopState(m_data.camera_effect);
	}

	///////////////////////////////////////////////////////////////////

	public static Buff Create(int buffId)
	{
		Buff buff = null;
		switch ((Types)(buffId / 100))
		{
			// Ids whose type has no case here, including None, log an error and leave buff null,
			// which is then returned.
			default: Logger.Error("Unknown buff type by id {0}", buffId); break;
			case Types.Propeller:				buff = new Buff_Propeller(buffId);				break;
			case Types.Magnet:					buff = new Buff_Magnet(buffId);					break;
			case Types.Shield:					buff = new Buff_Shield(buffId);					break;
			case Types.Stealth:					buff = new Buff_Stealth(buffId);				break;
			case Types.Accel:					buff = new Buff_Accel(buffId);					break;
			case Types.Zoom:					buff = new Buff_Zoom(buffId);					break;
			case Types.God:						buff = new Buff_God(buffId);					break;
			case Types.ScoreAdd:				buff = new Buff_ScoreAdd(buffId);				break;
			case Types.GoldCoinAdd:				buff = new Buff_GoldCoinAdd(buffId);			break;
			case Types.ScenePropConverter:		buff = new Buff_ScenePropConverter(buffId);		break;
			case Types.ObstacleConverter:		buff = new Buff_ObstacleConverter(buffId);		break;
			case Types.ThrowCoins:				buff = new Buff_ThrowCoins(buffId);				break;
			case Types.WaterWall:				buff = new Buff_WaterWall(buffId);				break;
			case Types.Revive:					buff = new Buff_Revive(buffId);					break;
			case Types.HpExtra:					buff = new Buff_HpExtra(buffId);				break;
			case Types.EnergyFill:				buff = new Buff_EnergyFill(buffId);				break;
			case Types.HpAdd:					buff = new Buff_HpAdd(buffId);					break;
			case Types.HpAddCycle:				buff = new Buff_HpAddCycle(buffId);				break;
			case Types.SpeedMaxAdd:				buff = new Buff_SpeedMaxAdd(buffId);			break;
			case Types.SkillTimeAdd:			buff = new Buff_SkillTimeAdd(buffId);			break;
			case Types.OverCoinsAdd:			buff = new Buff_OverCoinsAdd(buffId);			break;
			case Types.ScoreAdd2:				buff = new Buff_ScoreAdd2(buffId);				break;
			case Types.CoinsAdd2:				buff = new Buff_CoinsAdd2(buffId);				break;
		}

		return buff;
	}
}
