/*
 * Sets the run's score multiplier to the stacked value while active and resets it to 1 when the
 * buff ends.
 */
using UnityEngine;

// 得分翻倍

public class Buff_ScoreAdd : Buff
{
	public Buff_ScoreAdd(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.scoreRatio = value;
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		Singleton<KupaoData>.Instance.buffParms.scoreRatio = 1f;
	}
}
