/*
 * Speed buff that sets the player's second speed ratio to the stacked value while active and
 * resets it to 1 on end.
 */
using UnityEngine;

// 加速

public class Buff_Accel : Buff
{
	public Buff_Accel(int buffId) : base(buffId){}

	public bool avoidDecel
	{
		// A slowing value (at most 1) is skipped while the player avoids injury.
		get { return value <= 1f && m_player.avoidInjury; }
	}

	protected override void OnStart()
	{
		base.OnStart();

		if (avoidDecel)
			return;

		m_player.speedRatio2 = value;

		if (m_data.id == 14097)
			SingletonWindow<HUDWindow>.Instance.OpenFuncButton(true);
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		m_player.speedRatio2 = 1f;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_effect == null) return;
		// While the slowdown is skipped, its effect is hidden.
		if (avoidDecel)
		{
			if (m_effect.activeSelf)
				Utils.PlayEffect(m_effect, false);
		}
	}
}
