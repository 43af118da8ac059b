/*
 * Grants one revive in infinite mode while reviveOnce is unset, then sets it so later starts grant
 * nothing.
 */
using UnityEngine;

// 复活

public class Buff_Revive : Buff
{
	public Buff_Revive(int buffId) : base(buffId){}

	protected override void OnStart()
	{
		base.OnStart();

		if (!Singleton<KupaoData>.Instance.reviveOnce)
		{
			Singleton<KupaoData>.Instance.reviveOnce = true;

			KupaoModeInfinite mode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
			mode.reviveCount = 1;
		}
	}
}
