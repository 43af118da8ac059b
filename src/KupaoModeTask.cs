/*
 * A task run built on the infinite runner mode, judged against the dungeon's per-star objectives.
 * Prepare loads the dungeon config, and everything that reads m_cdd depends on it having run
 * first. Each game loop tests the star-0 objective: success ends the run as a victory, while a
 * timed objective that runs past its limit pauses play and opens the revive dialog. From there
 * PurchaseTimeAndPlay grants extra time and resumes, and RejectPurchaseTime resumes and fails the
 * task. Both endings go through SetGameOver.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class KupaoModeTask : KupaoModeInfinite
{
	/// <summary>
	/// Holds the dungeon config fetched in Prepare from MapWindow.curDungeonId, and stays null
	/// until then.
	/// </summary>
	private ConfigDungeonData m_cdd;
	private int m_numStars;
	/// <summary>
	/// Set once by SetGameOver and stops OnGameLoop from checking objectives again after the run
	/// ends.
	/// </summary>
	private bool m_isEnd;
	private bool m_isVictory;

	private GameObject m_portalObject;
	
	public override IKupaoMode.Types type { get { return IKupaoMode.Types.Task; } }
	protected override string appearTitles { get { return base.appearTitles; } }
	public override SceneController.Types startScene { get { return m_cdd.GetStartScene(); } }
	/// <summary>
	/// Task runs use no bless buff, and the setter discards any value assigned.
	/// </summary>
	protected override int blessBuffId { get { return 0; } set { } }
	protected override string skyboxName
	{ 
		get 
		{ 
			// Takes the skybox from the piece at the world origin, falling back to the base skybox
			// when there is none.
			SceneController sc = Singleton<SceneHelper>.Instance.scene;
			PieceController pc = sc.FindByPos(Vector3.zero);
			if (pc == null)
				return base.skyboxName;
			else
				return pc.data.skybox;
		} 
	}
	public override bool isEnd { get { return m_isEnd; } }
	public bool isVictory { get { return m_isVictory; } }
	public ConfigDungeonData dungeonData { get { return m_cdd; } }
	public int numStars { get { return m_numStars; } }
	
	public override void Prepare()
	{
		base.Prepare();

		m_cdd = ConfigDungeonDataMgr.Get(MapWindow.curDungeonId);
	}
	
	public override void Free()
	{
		base.Free();
	}
	
	public override void Start()
	{
		base.Start();
	}
		
	public override void OnEndAppearTitles()
	{
		base.OnEndAppearTitles();
	}
	
	protected override void OnAppear()
	{
		base.OnAppear();
	}
	
	protected override void OnDisapper()
	{
		base.OnDisapper();
	}
	
	protected override void OnGameLoop()
	{
		base.OnGameLoop();

		if (Player.Instance == null)
			return;
		if (m_isEnd == false)
		{
			// The star-0 condition alone decides when the task ends.
			if (CheckObjectiveStatus(0))
			{
				OnTaskFinished();
			}
			else
			{
				ConfigDungeonData.Condition cond0 = m_cdd.GetConditionByStar(0);
				if (cond0.type == ObjectiveTypes.Fly_distance_time)
				{
					// Checks the timed objective's limit in arg2; with arg2 60 and gameSeconds 61
					// the game pauses to offer more time.
					if (Singleton<KupaoData>.Instance.gameSeconds > cond0.arg2)
					{
						OnPurchaseTime();
					}	
				}
			}
		}
	}
	
	protected override void OnDead ()
	{
		base.OnDead ();
	}

	private void OnTaskFinished()
	{
		m_isVictory = true;
		SetGameOver(true);
	}

	private void OnTaskFailed()
	{
		m_isVictory = false;
		SetGameOver(false);
	}

	private void OnPurchaseTime()
	{
		Pause(true, true);
		SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(true, true);
	}

	private void SetGameOver(bool victory)
	{
		m_isEnd = true;

		SoundManager.StopLoopAudioPlay();
		SoundManager.StopLoopAudioPlay2();
		SoundManager.StopMusic();

		Player.Instance.ClearBuffs();
		
		SingletonWindow<HUDWindow>.Instance.Close();

		if (victory)
		{
			SoundManager.PlayAudio("player_finish");
			Item[] items = LayerDefine.Instance.AllItems();
			for (int i = 0; i < items.Length; i++)
			{
				// Hides only items with checkMotion set, leaving the rest of the scene active.
				if (items[i].checkMotion)
				{
					items[i].gameObject.SetActive(false);
				}
			}

			// Delays the result window so the win animation can play first.
			Framework.Instance.StartCoroutine(Job());
		
			// end anims
			Player.Instance.enabled = false;
			Player.Instance.Win();

			// Moves the player 30 units forward in z over one second.
			Player.Instance.cachedTr.DOMoveZ(Player.Instance.cachedTr.position.z + 30, 1.0f).SetEase(Ease.OutSine);
				
			CameraController.Instance.PushState("Win", false);
		}
		else
		{
			KupaoModeInfinite.DisableSceneObjects(true);
			Time.timeScale = 1.0f;
			SingletonWindow<LevelResultWindow>.Instance.OpenOffReward(false);
		}
	}

	private IEnumerator Job()
	{
		// Uses scaled time, so the delay stretches if timeScale is below 1.
		yield return new WaitForSeconds(4.0f);

		KupaoModeInfinite.DisableSceneObjects(true);
		Time.timeScale = 1.0f;
		SingletonWindow<LevelResultWindow>.Instance.OpenOffReward(false);
	}

	/// <summary>
	/// Returns current progress for the star's condition. All three distance objectives read the
	/// total distance, and Pickup_item counts item arg1, giving 0 when it was never picked up.
	/// </summary>
	public int GetObjectiveNum(int numStar)
	{
		ConfigDungeonData.Condition cond = m_cdd.GetConditionByStar(numStar);
		switch (cond.type)
		{
		case ObjectiveTypes.Fly_distance:
			return (int)Singleton<KupaoData>.Instance.GetTotalDistance();
		case ObjectiveTypes.Fly_distance_time:
			return (int)Singleton<KupaoData>.Instance.GetTotalDistance();
		case ObjectiveTypes.Fly_distance_oil:
			return (int)Singleton<KupaoData>.Instance.GetTotalDistance();
		case ObjectiveTypes.Pickup_item:
			ItemData id = Singleton<KupaoData>.Instance.FindItem(cond.arg1);
			return id == null ? 0 : id.num;
		case ObjectiveTypes.Overtake_times:
			return Singleton<KupaoData>.Instance.numOvers;
		case ObjectiveTypes.Score:
			return Singleton<KupaoData>.Instance.GetTotalScore(true);
		case ObjectiveTypes.Knocktimes:
			return Singleton<KupaoData>.Instance.numKnocks;
		}
		return 0;
	}

	public bool CheckObjectiveStatus(int numStar)
	{
		ConfigDungeonData.Condition cond = m_cdd.GetConditionByStar(numStar);
		int num = GetObjectiveNum(numStar);

		if (cond.type == ObjectiveTypes.Fly_distance_time)
		{
			// Example: arg1 1000, arg2 60; distance 1200 at 55 seconds passes, but the same
			// distance at 61 seconds fails.
			return num >= cond.arg1 && Singleton<KupaoData>.Instance.gameSeconds <= cond.arg2;
		}
		else if (cond.type == ObjectiveTypes.Fly_distance_oil)
		{
			var playerData = Singleton<KupaoData>.Instance.FindPlayer(GameData.globalData.curPlayerId);
			// Here arg2 is the minimum hp the current player must keep.
			return num >= cond.arg1 && playerData.hp >= cond.arg2;
		}
		else if (cond.type == ObjectiveTypes.Knocktimes)
		{
			// The test is inverted: with completeValue 3, two knocks pass and three fail.
			return num < cond.completeValue;
		}
		else
		{
			return num >= cond.completeValue;
		}
	}

	public void PurchaseTimeAndPlay()
	{
		float seconds = float.Parse(ConfigConstantDataMgr.Get("kupao_revive_time").value);
		// Subtracting from elapsed time pushes it back under the limit; 61 seconds with a revive
		// time of 10 becomes 51.
		Singleton<KupaoData>.Instance.AddGameSeconds(-seconds);
		SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(false, false);
		Play();

		Singleton<KupaoData>.Instance.numRevives++;
	}

	public void RejectPurchaseTime()
	{
		Play();
		// Resumes play before failing, so the game does not stay paused behind the result window.
		OnTaskFailed();
	}
}
