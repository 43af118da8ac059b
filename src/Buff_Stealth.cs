/*
 * Sets the player's transparency to 0.2 while active and back to 1 on end.
 */
using UnityEngine;

// 隐身

public class Buff_Stealth : Buff
{
	public Buff_Stealth(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		m_player.SetTransparent(0.2f);
	}
	
	protected override void OnEnd()
	{
		base.OnEnd();
		m_player.SetTransparent(1f);
	}
}
