/*
 * Stores the stacked value as the run's speed bonus on start.
 */
using UnityEngine;

// 增加最大速度

public class Buff_SpeedMaxAdd : Buff
{
	public Buff_SpeedMaxAdd(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.speedAdd = value;
	}
}
