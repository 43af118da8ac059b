/*
 * Scene marker that fires its flying-guide step once, when the player comes within triggerDist of
 * it while flying guidance is active.
 */
using UnityEngine;

public class GuideStep : MonoBehaviour
{
	public int stepId;

	public float triggerDist;

	public bool isLastStep;

	private ConfigGuideData _config;

	private bool _triggered;

	private Transform _cachedTr;

	private void Awake()
	{
		_cachedTr = base.transform;
		// The config is looked up by stepId once, at Awake, so stepId must already be set by then.
		_config = ConfigGuideDataMgr.Get(stepId);
	}

	private void Update()
	{
		if (!(Player.Instance == null) && stepId != 0 && GuideWindow.IsFlyingGuide && !_triggered)
		{
			float magnitude = (Player.Instance.cachedTr.position - _cachedTr.position).magnitude;
			if (magnitude <= triggerDist)
			{
				_triggered = true;
				GuideWindow.CurrentNewbieGuideId = stepId;
				SingletonWindow<GuideWindow>.Instance.DoFlyingGuide(_config);
			}
		}
	}
}
