/*
 * Stores the stacked value as the run's skill time bonus on start.
 */
using UnityEngine;

// 战术技能时间增加

public class Buff_SkillTimeAdd : Buff
{
	public Buff_SkillTimeAdd(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		Singleton<KupaoData>.Instance.buffParms.skillTimeAdd = value;
	}
}
