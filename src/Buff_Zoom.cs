/*
 * Scales the player by the raw configured value, unaffected by overlap layers, and restores scale
 * 1 on end.
 */
using UnityEngine;

// 缩放

public class Buff_Zoom : Buff
{
	public Buff_Zoom(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		m_player.SetScale(m_data.value);
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		m_player.SetScale(1f);
	}
}
