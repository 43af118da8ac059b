/*
 * Sets the boss controller's spacing to the stacked value when the buff starts.
 */
using UnityEngine;

// 调整BOSS的距离

public class Buff_BossSpaceAdjust : Buff
{
	public Buff_BossSpaceAdjust(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();
		BossController.Instance.SetSpace(value);
	}
}
