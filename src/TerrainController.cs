/*
 * Terrain scene controller that registers itself as the static Instance and chains its piece
 * controllers in a ring. When the current piece reaches its end, the next piece, if empty, is
 * placed at the current piece's end position and created. The current index moves on only once the
 * current piece has emptied.
 */
using UnityEngine;

public class TerrainController : SceneController
{
	public static TerrainController Instance;

	private int m_curIdx = -1;

	public override Types type => Types.Terrain;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	protected override void Start()
	{
		base.Start();
		if (controllers.Length > 0)
		{
			m_curIdx = 0;
			controllers[m_curIdx].Create();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (controllers.Length > 0 && !(Player.Instance == null) && controllers[m_curIdx].isEnd)
		{
			// Example: with 3 controllers and index 2, the next index is (2 + 1) % 3 = 0, which
			// wraps back to the first.
			int num = (m_curIdx + 1) % controllers.Length;
			if (controllers[num].isEmpty)
			{
				controllers[num].startPos = controllers[m_curIdx].endPos;
				controllers[num].Create();
				if (controllers[num].isEmpty)
				{
					Logger.Error("PieceController '{0}' is empty", controllers[num].name);
				}
			}
			if (controllers[m_curIdx].isEmpty)
			{
				m_curIdx = num;
			}
		}
	}
}
