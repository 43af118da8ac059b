/*
 * Pulses the player's transparency while active unless a Stealth buff is present, and restores
 * full opacity on end.
 */
using UnityEngine;

// 神鞋

public class Buff_God : Buff
{
	public Buff_God(int buffId) : base(buffId){}

	protected override void OnEnd()
	{
		base.OnEnd();
		if (!m_player.HasBuffs(Types.Stealth))
			m_player.SetTransparent(1f);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// 透明度变化
		if (isEnd)
			return;

		// A sine with a one-second period gives alpha from 0.2 up to 1.0.
		float v = 0.2f + (1f - Mathf.Sin(Time.time * Mathf.PI * 2f)) / 2.5f;
		if (!m_player.HasBuffs(Types.Stealth))
			m_player.SetTransparent(v);
	}
}
