using UnityEngine;

// 血超过，大于1 未超过 小于1

public class Buff_HpAdd : Buff
{
	public Buff_HpAdd(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		// Stored as the configured multiplier, then reset to 1 on end.
		Singleton<KupaoData>.Instance.buffParms.hpRatio = value;
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		Singleton<KupaoData>.Instance.buffParms.hpRatio = 1f;
	}
}
