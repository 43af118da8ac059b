/*
 * Stores the stacked value as the run's score bonus on start, with no reset.
 */
using UnityEngine;

// 获得积分提高百分比

public class Buff_ScoreAdd2 : Buff
{
	public Buff_ScoreAdd2(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.scoreAdd = value;
	}
}
