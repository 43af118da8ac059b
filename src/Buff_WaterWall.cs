/*
 * Each frame, the pooled water effect is moved under the Effects layer, centred on x, at floor
 * height and 5 units ahead of the player. Any item with a nonzero conversion id within 4 units on
 * z of the effect is then turned into gold coins.
 */
using UnityEngine;

// 水花墙

public class Buff_WaterWall : Buff
{
	public Buff_WaterWall(int buffId) : base(buffId){}

	public override void OnUpdate()
	{
		base.OnUpdate();

		if (m_effect == null)	return;

		// 特效池里面的东西默认都是挂在CachedPool上
		// 或者与角色绑定

		// 这个效果比较特殊，让它直接挂载到Effect层级

		if (m_effect.transform.parent != LayerDefine.Instance.Effects)
		{
			m_effect.transform.parent = LayerDefine.Instance.Effects;
			m_effect.transform.localRotation = Quaternion.identity;
		}

		// 水花墙的y轴需要一直对其障碍物

		Vector3 pos = m_effect.transform.position;
		pos.x = 0f;
		pos.y = Singleton<SceneHelper>.Instance.GetFloorHeight(m_effect.transform.position);

		pos.z = m_player.cachedTr.position.z + 5f;
		m_effect.transform.position = pos;

		// calcualte convert

		Item[] items = LayerDefine.Instance.AllItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].data.conv_id == 0)
				continue;

			// Distance uses each item's moveTrans rather than its root transform.
			Vector3 v = items[i].moveTrans.position;
			if (Mathf.Abs(v.z - m_effect.transform.position.z) > 4f)
				continue;

			items[i].SetGoldCoinConvert();
		}
	}
}
