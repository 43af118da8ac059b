/*
 * Adds one shield on start and removes it on end; if the player has no shield left first, the buff
 * ends itself.
 */
using UnityEngine;

// 护盾

public class Buff_Shield : Buff
{
	public Buff_Shield(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		m_player.AddShield(1);
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		m_player.AddShield(-1);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (!m_player.hasShield && !isEnd)
			End();
	}
}
