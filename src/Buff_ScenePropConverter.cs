/*
 * Each frame, every scene prop with a nonzero conversion id lying within 20 units on z of the
 * player, ahead or behind, is turned into gold coins.
 */
using UnityEngine;

// 道具转化

public class Buff_ScenePropConverter : Buff
{
	public Buff_ScenePropConverter(int buffId) : base(buffId){}

	/// <summary>
	/// Subclasses override this filter to convert other item types.
	/// </summary>
	protected virtual bool IsConvert(Item item)
	{
		if (item.type != ItemDef.Types.SceneProp)
			return false;

		if (item.data.conv_id == 0)
			return false;

		return true;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		Item[] items = LayerDefine.Instance.AllItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (!IsConvert(items[i]))
				continue;

			Vector3 pos1 = items[i].transform.position;
			Vector3 pos2 = m_player.cachedTr.position;

			if (Mathf.Abs(pos1.z - pos2.z) <= 20f)
				items[i].SetGoldCoinConvert();
		}
	}
}
