/*
 * Each frame, attractable items ahead of the player and within 20 units on z are marked as
 * attracted, with the configured flags deciding which items qualify.
 */
using UnityEngine;

// 磁铁

public class Buff_Magnet : Buff
{
	public Buff_Magnet(int buffId) : base(buffId){}

	public override void OnUpdate()
	{
		base.OnUpdate();

		Item[] items = LayerDefine.Instance.AllItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (!items[i].IsAttract(m_data.flags) || items[i].isAttracted)
				continue;

			Vector3 pos1 = items[i].transform.position;
			Vector3 pos2 = m_player.cachedTr.position;

			// we skip the items which is behind us
			if (pos1.z < pos2.z)
				continue;

			if (Mathf.Abs(pos1.z - pos2.z) <= 20f)
				items[i].isAttracted = true;
		}
	}
}
