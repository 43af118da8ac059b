/*
 * Stores the stacked value as the run's overCoins parameter on start.
 */
using UnityEngine;

// 超过多少金币

public class Buff_OverCoinsAdd : Buff
{
	public Buff_OverCoinsAdd(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.overCoins = value;
	}
}
