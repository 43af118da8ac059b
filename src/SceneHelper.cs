/*
 * Tracks which of three scene kinds is active, exposes the matching controller, and shows only
 * that controller when the type changes. It answers floor queries by casting rays down onto the
 * Floor layer. It also saves the player's position and speed on a stack and restores them later,
 * so a detour into another scene can return where it left off. Lane count and width come from the
 * active controller and the player's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneHelper : Singleton<SceneHelper>
{
	public struct FloorArgs
	{
		public Vector3 rayHit;

		public Transform trans;

		public FloorArgs(Vector3 p, Transform t)
		{
			rayHit = p;
			trans = t;
		}
	}

	public struct Args
	{
		public Vector3 pos;

		public float speed;

		public bool followLR;

		public string music;
	}

	private int m_floorLayer;

	private int m_modelLayer;

	private SceneController.Types m_type = SceneController.Types.Terrain;

	private Stack<Args> m_stkArgs = new Stack<Args>();

	public SceneController.Types type
	{
		get
		{
			return m_type;
		}
		set
		{
			// Each controller is shown or hidden before the new type is stored, and a controller
			// whose Instance is null is skipped.
			OnOffScene(SceneController.Types.Terrain, value == SceneController.Types.Terrain);
			OnOffScene(SceneController.Types.Rainbow, value == SceneController.Types.Rainbow);
			OnOffScene(SceneController.Types.Boss, value == SceneController.Types.Boss);
			m_type = value;
		}
	}

	public SceneController scene
	{
		get
		{
			// Any type other than the three handled gives null, which trackNum checks for.
			switch (m_type)
			{
			case SceneController.Types.Terrain:
				return TerrainController.Instance;
			case SceneController.Types.Rainbow:
				return RainbowController.Instance;
			case SceneController.Types.Boss:
				return BossController.Instance;
			default:
				return null;
			}
		}
	}

	public int trackNum
	{
		get
		{
			SceneController sceneController = scene;
			if (sceneController == null || Player.Instance == null)
			{
				return 0;
			}
			return sceneController.GetTrackNumByPos(Player.Instance.cachedTr.position);
		}
	}

	public float trackWidth
	{
		get
		{
			// Only 3 or 5 lanes give a width (4 units). Any other count, including the 0 returned
			// when there is no scene or player, gives 0.
			switch (trackNum)
			{
			case 3:
				return 4f;
			case 5:
				return 4f;
			default:
				return 0f;
			}
		}
	}

	public bool rainbowType => m_type == SceneController.Types.Rainbow;

	public bool bossType => m_type == SceneController.Types.Boss;

	public SceneHelper()
	{
		m_floorLayer = LayerDef.BitMask("Floor");
		m_modelLayer = LayerDef.BitMask("Model");
	}

	public void PushArgs()
	{
		Args item = default(Args);
		// Only the player's z is kept: x is set to 0 and y comes from the floor under that point,
		// so a restore puts the player at x = 0 on the floor.
		item.pos = new Vector3(0f, 0f, Player.Instance.cachedTr.position.z);
		item.pos.y = GetFloorHeight(item.pos);
		item.speed = Player.Instance.speed;
		item.music = ((SoundManager.CurrentMusicLayer != null) ? SoundManager.CurrentMusicLayer.MusicName : null);
		m_stkArgs.Push(item);
	}

	public void PopArgs()
	{
		// Popping an empty stack does nothing.
		if (m_stkArgs.Count > 0)
		{
			Args args = m_stkArgs.Pop();
			Player.Instance.cachedTr.position = args.pos;
			Player.Instance.curY = args.pos.y;
			Player.Instance.speed = args.speed;
		}
	}

	public FloorArgs GetFloor(Vector3 pos)
	{
		// The ray starts at height 100 and travels 200, so it finds floors between y = 100 and y =
		// -100. A miss gives a zero point and a null transform, so GetFloorHeight returns 0.
		Vector3 origin = new Vector3(pos.x, 100f, pos.z);
		if (Physics.Raycast(origin, Vector3.down, out RaycastHit hitInfo, 200f, m_floorLayer))
		{
			return new FloorArgs(hitInfo.point, hitInfo.transform);
		}
		return new FloorArgs(Vector3.zero, null);
	}

	public float GetFloorHeight(Vector3 pos)
	{
		FloorArgs floor = GetFloor(pos);
		return floor.rayHit.y;
	}

	public bool IsDownwardHitObject(Vector3 pos, GameObject go)
	{
		if (Physics.Raycast(pos, Vector3.down, out RaycastHit hitInfo, 200f, m_modelLayer))
		{
			// True only when the first Model-layer object straight below pos is go itself.
			return hitInfo.transform == go.transform;
		}
		return false;
	}

	private void OnOffScene(SceneController.Types type, bool OnOff)
	{
		SceneController.Types types = type;
		switch (types)
		{
		case SceneController.Types.Terrain:
			if (TerrainController.Instance != null)
			{
				TerrainController.Instance.isShow = OnOff;
			}
			break;
		case SceneController.Types.Rainbow:
			if (RainbowController.Instance != null)
			{
				RainbowController.Instance.isShow = OnOff;
			}
			break;
		case SceneController.Types.Boss:
			if (BossController.Instance != null)
			{
				BossController.Instance.isShow = OnOff;
			}
			break;
		}
	}
}
