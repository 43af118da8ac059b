/*
 * Heals the player once per second by the stacked value divided by Duration, showing each heal as
 * floating text.
 */
using UnityEngine;

public class Buff_HpAddCycle : Buff
{
	private float m_hp = 0f;
	private float m_time = 0f;

	public Buff_HpAddCycle(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		// E.g. value 30 over a 10 s duration heals 3 per tick.
		m_hp = value / Duration;
	}

	protected override void OnEnd()
	{
		base.OnEnd();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_hp == 0 || isEnd)
			return;

		m_time += Time.deltaTime;
		if (m_time >= 1f)
		{
			// Resetting to zero drops any time past the full second.
			m_time = 0f;
			m_player.playerInfo.AddHp(m_hp);

			Utils.CreateHUDText(m_player.cachedTr.position 
				+ (Vector3.up * 4f), (int)m_hp, 
				Color.white, 0f);
		}
	}
}
