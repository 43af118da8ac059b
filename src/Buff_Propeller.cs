/*
 * Sets the player's first speed ratio to the stacked value while active and restores 1 on end.
 */
using UnityEngine;

// 螺旋桨

public class Buff_Propeller : Buff
{
	public Buff_Propeller(int buffId) : base(buffId){}
	
	protected override void OnStart()
	{
		base.OnStart();
		m_player.speedRatio1 = value;
	}
	
	protected override void OnEnd()
	{
		base.OnEnd();
		m_player.speedRatio1 = 1f;
	}
}
