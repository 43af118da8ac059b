/*
 * Sets the run's coin multiplier to the stacked value while active and puts it back to 1 when the
 * buff ends.
 */
using UnityEngine;

// 金币翻倍

public class Buff_GoldCoinAdd : Buff
{
	public Buff_GoldCoinAdd(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.coinsRatio = value;
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		Singleton<KupaoData>.Instance.buffParms.coinsRatio = 1f;
	}
}
