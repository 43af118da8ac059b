/*
 * Drives the curved-world shader. Each frame it writes offset and distance into every registered
 * curved material. Unless manual is set, it moves offset toward one target from the list given to
 * SetOffset and goes on to the next target once it has nearly reached the current one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainCurved : MonoBehaviour
{
	public static TerrainCurved Instance;

	public Vector4 offset = Vector4.zero;

	public float distance = 100f;

	public bool manual;

	private Vector4[] m_offsets;

	private int m_idx;

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if (!manual)
		{
			if (m_offsets != null && m_offsets.Length > 0)
			{
				// Reached means a squared distance of at most 0.001, which is about 0.03 units.
				if ((offset - m_offsets[m_idx]).sqrMagnitude <= 0.001f)
				{
					m_idx = ++m_idx % m_offsets.Length;
				}
				float num = 0f;
				if (Player.Instance != null && Player.Instance.enabled && !Player.Instance.isDead)
				{
					// The bend speed follows the player: at speed 60, offset moves 1 unit per
					// second. It stays still when the player is missing, disabled or dead.
					num = Player.Instance.speed / 60f;
				}
				offset = Vector4.MoveTowards(offset, m_offsets[m_idx], Time.deltaTime * num);
			}
			else
			{
				offset = Vector4.zero;
			}
		}
		Dictionary<int, Material>.ValueCollection.Enumerator enumerator = CurvedMaterial.materials.Values.GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.SetVector("_QOffset", offset);
			enumerator.Current.SetFloat("_Dist", distance);
		}
	}

	public void SetOffset(Vector4[] offsets)
	{
		m_offsets = offsets;
		if (m_offsets != null && m_offsets.Length > 0)
		{
			// The starting target is chosen by Utils.Rnd from 0 and the list length. A null or
			// empty list resets the index, and in automatic mode the offset becomes zero.
			m_idx = Utils.Rnd(0, m_offsets.Length);
		}
		else
		{
			m_idx = 0;
		}
	}
}
