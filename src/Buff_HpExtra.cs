/*
 * Adds the stacked value to the player's extra hp on start.
 */
using UnityEngine;

// 人物护盾(不占用护盾计数)

public class Buff_HpExtra : Buff
{
	public Buff_HpExtra(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		m_player.playerInfo.hpEx += value;
	}
}
