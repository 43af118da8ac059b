/*
 * Each frame, moves this object to the centre of Player.Instance's bounds, optionally zeroing x or
 * y. It stays put while time is paused or no player exists.
 */
using UnityEngine;

public class FollowInZ : MonoBehaviour
{
	public bool fixedXAxis = false;
	public bool fixedYAxis = false;

	private Transform cachedTr;

	void Awake()
	{
		cachedTr = transform;
	}

	void Update()
	{
		if(Time.timeScale == 0.0f || Player.Instance == null)
		{
			return;
		}

		Vector3 pos = Player.Instance.bounds.center;

		if(fixedXAxis)
		{
			pos.x = 0.0f;
		}

		if(fixedYAxis)
		{
			pos.y = 0.0f;
		}

		cachedTr.position = pos;
	}
}
