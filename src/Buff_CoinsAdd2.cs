/*
 * Stores the stacked value as the run's coin bonus on start, with no reset.
 */
using UnityEngine;

// 获取的金币提高百分比

public class Buff_CoinsAdd2 : Buff
{
	public Buff_CoinsAdd2(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.coinsAdd = value;
	}
}
