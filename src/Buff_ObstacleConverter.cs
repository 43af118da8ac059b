/*
 * Reuses the scene-prop converter's per-frame scan, but converts obstacles that have a nonzero
 * conversion id instead of scene props.
 */
using UnityEngine;

// 障碍物转化

public class Buff_ObstacleConverter : Buff_ScenePropConverter
{
	public Buff_ObstacleConverter(int buffId) : base(buffId){}

	protected override bool IsConvert(Item item)
	{
		if (item.type != ItemDef.Types.Obstacle)
			return false;

		if (item.data.conv_id == 0)
			return false;

		return true;
	}
}
