/*
 * Runs one configured skill. Cast starts a duration timer and a cooldown timer, then either
 * applies the skill's buffs at once or first loads an effect. OnUpdate, called each frame, counts
 * both timers down and watches that effect. A manual skill with an effect slows the game, hides
 * the HUD and gives the player a God buff while its animation plays. Its buffs are applied only
 * when the animation finishes or Destroy runs.
 */
using System;
using UnityEngine;

public class Skill
{
    /// <summary>
    /// Time.timeScale range used while a manual effect plays: it starts at the minimum and returns
    /// to the maximum.
    /// </summary>
    private const float SlowMotionValMin = 0.5f;
    private const float SlowMotionValMax = 1.0f;

    private int m_skillId;
    private ConfigSkillData m_data;
    private float m_remainSeconds;
    private float m_cdSeconds;
    /// <summary>
    /// Non-null only while a manual skill's effect is playing, which also means its buffs have not
    /// yet been applied.
    /// </summary>
    private Animator m_effectAnimator;

    public Skill(int skillId)
    {
        m_skillId = skillId;
        m_data = ConfigSkillDataMgr.Get(skillId);
    }


    public int skillId
    {
        get
        {
            return m_skillId;
        }
    }
    
    public int type
    {
        get
        {
            // The id packs type and level, so id 305 gives type 3 and level 5.
            return this.m_skillId / 100;
        }
    }

    public int level
    {
        get
        {
            return this.m_skillId % 100;
        }
    }
    
    public PassiveTypes passiveType
    {
        get
        {
            return (PassiveTypes)this.m_data.passive_type;
        }
    }

    public bool isManual 
    {
        get 
        {
            return this.m_data.type == 1;
        }
    }
    
    public bool isCasting 
    { 
        get 
        {
            return this.m_remainSeconds > 0;
        }
    }

    public bool isCD 
    {
        get 
        {
            return this.m_cdSeconds > 0;
        }
    }

    public float cdSeconds 
    {
        get 
        {
            return this.m_cdSeconds;
        }

        set 
        {
            this.m_cdSeconds = value;
        }
    }

    public bool isEnd 
    {
        get 
        {
            return this.m_remainSeconds <= 0;
        }
    }

    public float remainSeconds 
    {
        get 
        {
            return this.m_remainSeconds;
        }
    }

    public ConfigSkillData data 
    {
        get 
        {
            return this.m_data;
        }
    }

    /// <summary>
    /// Things like animation and time updating goes here
    /// </summary>
    public void OnUpdate()
    {
        // Time.deltaTime is scaled by Time.timeScale, so both timers run slower while the slow
        // motion is active. Each timer is clamped at 0 and fires its end hook once, on the frame
        // it reaches 0.
        if (m_remainSeconds > 0)
        {
            m_remainSeconds -= Time.deltaTime;
            m_remainSeconds = Math.Max(m_remainSeconds, 0);
            if (m_remainSeconds <= 0)
            {
                OnEnd();
            }
        }

        if (m_cdSeconds > 0)
        {
            m_cdSeconds -= Time.deltaTime;
            m_cdSeconds = Math.Max(m_cdSeconds, 0);
            if (m_cdSeconds <= 0)
            {
                OnCDEnd();
            }
        }

        if (m_effectAnimator != null)
        {
            var info = m_effectAnimator.GetCurrentAnimatorStateInfo(0);
            if (info.normalizedTime >= 1)
            {
                Singleton<CachePools>.Instance.Free<Animator>(m_effectAnimator);
                m_effectAnimator = null;
                ApplyBuffs();

                SingletonWindow<HUDWindow>.Instance.Active(true);
            }
            // The time scale follows the animation's progress but never drops below 0.5. Once
            // progress reaches 1 it is set to 1, after the animator has gone back to the pool.
            Time.timeScale = Math.Max(Math.Min(info.normalizedTime, 1), SlowMotionValMin);
        }
    }

    void OnEnd() 
    {

    }

    void OnCDEnd() 
    {

    }

    void ApplyBuffs() 
    {
        if (!string.IsNullOrEmpty(m_data.snd))
        {
            SoundManager.PlayAudio(m_data.snd);
        }

        // A buff_flags value of 0 adds every buff, 1 adds one buff picked by Utils.Rnd, and any
        // other value adds none.
        if (m_data.buff_flags == 0)
        {
            for (int i = 0; i < m_data.buffs.Length; i ++)
            {
                Player.Instance.AddBuff(m_data.buffs[i]);
            }
        }
        else if(m_data.buff_flags == 1 && m_data.buffs.Length > 0)
        {
            Player.Instance.AddBuff(m_data.buffs[Utils.Rnd(0, m_data.buffs.Length)]);
        }
    }

    public void Cast()
    {
        m_remainSeconds = m_data.duration;
        // The 0.1-second floor makes isCasting and isCD true right after a cast even if the config
        // gives 0.
        m_remainSeconds = Math.Max(m_remainSeconds, 0.1f);

        m_cdSeconds = m_data.cooldown;
        m_cdSeconds = Math.Max(m_cdSeconds, 0.1f);

        if (!string.IsNullOrEmpty(m_data.effect))
        {
            // A cast while an earlier manual effect is still playing destroys that effect object,
            // and its buffs are never applied.
            if (m_effectAnimator != null)
            {
                UnityEngine.Object.Destroy(m_effectAnimator.gameObject);
                m_effectAnimator = null;
            }

            AssetMgr.Instance.LoadEffect(m_data.effect, (prefab)=>{
                var obj = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);

                // A manual skill keeps the animator so OnUpdate can apply the buffs when the
                // animation ends. Other skills apply their buffs as soon as the effect loads and
                // leave the effect to be freed after 3 seconds.
                if (isManual)
                {
                    m_effectAnimator = obj.GetComponent<Animator>();
                    Player.Instance.AddBuff(Buff.Types.God, 1);
                    SingletonWindow<HUDWindow>.Instance.Active(false);
                    Time.timeScale = SlowMotionValMin;
                }
                else
                {
                    Utils.BindAutoFreePools(obj, 3f, null);
                    ApplyBuffs();
                }
            });

        }
        else 
        {
            ApplyBuffs();
        }
    }

    public void Destroy()
    {
        if (!isEnd) 
        {
            OnEnd();
        }

        // Destroy during a manual effect still applies the pending buffs, restores the HUD and
        // resets the time scale to normal.
        if (m_effectAnimator != null)
        {
            Singleton<CachePools>.Instance.Free<Animator>(m_effectAnimator);
            m_effectAnimator = null;
            ApplyBuffs();

            SingletonWindow<HUDWindow>.Instance.Active(true);
            Time.timeScale = SlowMotionValMax;
        }
    }

    /// <summary>
    /// 被动触发条件 
    /// </summary>
    public enum PassiveTypes 
    {
        /// <summary>
        /// 无触发条件
        /// </summary>
        None,
        /// <summary>
        /// 出现技能
        /// </summary>
        Appear,
    }
}
