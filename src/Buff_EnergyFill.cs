/*
 * Sets the player's energy to the stacked value when the buff starts.
 */
using UnityEngine;

// 能量填充

public class Buff_EnergyFill : Buff
{
	public Buff_EnergyFill(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		m_player.playerInfo.energy = value;
	}
}
