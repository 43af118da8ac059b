/*
 * On start, throws gold coins from the player's position, one per whole unit of the stacked value.
 * Each lands at a random spot 50 to 80 units ahead, across the track width, at floor height plus
 * 2.5. The nested Thrower creates each item at its landing point, then flies it from the start
 * along a six-point sampled Bezier arc with a random peak height. The item's scripts stay off
 * until the tween completes.
 */
using UnityEngine;
using DG.Tweening;

// 随机抛洒金币

public class Buff_ThrowCoins : Buff
{
	// 抛洒器
	public class Thrower
	{
		private float m_heightMin = 0f;
		private float m_heightMax = 0f;
		/// <summary>
		/// One curve object serves every throw; each load callback recomputes it before sampling.
		/// </summary>
		private Bezier m_path = new Bezier();
		private ItemDef.Types m_type = ItemDef.Types.SceneProp;
		private ItemDef.SubTypes m_subType = ItemDef.SubTypes.GoldCoin;

		public Thrower()
		{

		}

		public void SetType(ItemDef.Types type, ItemDef.SubTypes subType)
		{
			this.m_type = type;
			this.m_subType = subType;
		}

		public void SetHeight(float min, float max)
		{
			this.m_heightMin = min;
			this.m_heightMax = max;
		}

		public void Throw(Vector3 start, Vector3 end, float duration)
		{
			SceneController scene = Singleton<SceneHelper>.Instance.scene;
			Item.Create(m_type, m_subType, scene.dynamicObjectsTransform, end, Quaternion.identity, Vector3.one, delegate(Item item)
			{
				// Both control points sit at the midpoint raised by a random 10 to 15 units, so
				// the arc peaks mid-flight.
				Vector3 tempEnd = start + (end - start) * 0.5f;
				tempEnd.y += Utils.Rnd(m_heightMin, m_heightMax);
				m_path.SetBezier(start, tempEnd, tempEnd, end);

				const int pointNum = 6;
				Vector3[] path = new Vector3[pointNum];
				// Samples t = 0, 0.2, ... 1, so the path begins and ends exactly at the curve's
				// endpoints.
				for (int i = 0, c = pointNum - 1; i <= c; i++)
				{
					ref Vector3 p = ref path[i];
					p = m_path.GetPoint((float)i / (float)c);
				}

				item.transform.position = start;
				// Scripts are switched back on only when the tween finishes.
				item.enabledScripts = false;
				item.transform.DOPath(path, duration, PathType.Linear, PathMode.Full3D, 10)
					.SetAs(new TweenParams().OnComplete(delegate()
					{
						item.enabledScripts = true;
					}));
			});
		}
	}

	private Thrower m_thrower = new Thrower();

	public Buff_ThrowCoins(int buffId) : base(buffId)
	{
		m_thrower.SetType(ItemDef.Types.SceneProp, ItemDef.SubTypes.GoldCoin);
		m_thrower.SetHeight(10f, 15f);
	}

	protected override void OnStart()
	{
		base.OnStart();
		Vector3 startPos = m_player.cachedTr.position;

		// 用player的当前位置来做起始抛物线参照物
		// 因为2.0版本中的主角不会在同一条水平线上

		float height = Singleton<SceneHelper>.Instance.GetFloorHeight(startPos);
		height += 2.5f;
		// The cast truncates, so a value of 3.9 throws 3 coins.
		for (int i = 0; i < (int)value; i++)
		{
			float x = Utils.Rnd(-Singleton<SceneHelper>.Instance.trackWidth, Singleton<SceneHelper>.Instance.trackWidth);

			float z = Utils.Rnd(startPos.z + 50f, startPos.z + 80f);

			// Each coin's flight lasts 0.3 to 0.7 s.
			float duration = Utils.Rnd(0.3f, 0.7f);

			m_thrower.Throw(startPos, new Vector3(x, height, z), duration);
		}
	}
}
