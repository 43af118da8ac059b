/*
 * Runs the run-mode game state. On entry it creates the mode manager, hands it the mode from Alloc
 * and prepares it, then loads the scene behind a loading window while warming the sound and effect
 * caches. When the scene-loaded event reports this state's scene, the handler unsubscribes itself
 * and starts the mode. Update forwards each frame to the manager, and OnExit destroys the manager
 * and clears pooled objects. Subclasses change the mode and scene by overriding Alloc and
 * sceneName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameState_Kupao : GameState
{
	public override string Name()
	{
		return "GameState_Kupao";
	}

	public override bool IsState(string name)
	{
		return "GameState_Kupao" == name;
	}

	/// <summary>
	/// Called once in OnEnter, and its result goes to Init before Prepare, so an override decides
	/// which mode runs.
	/// </summary>
	protected virtual IKupaoMode Alloc()
	{
		return new KupaoModeInfinite();
	}

	/// <summary>
	/// Used both for LoadScene and for the match in OnSceneLoaded, so an override changes both
	/// together.
	/// </summary>
	protected virtual string sceneName => "kupao";

	protected override void AddWindowList()
	{
		window_list_.Add("HUDWindow");
		window_list_.Add("HUDPrepareWindow");
		window_list_.Add("KupaoResultWindow");
		window_list_.Add("PurchaseWindow");
		window_list_.Add("ShopWindow");
		window_list_.Add("StrengthenWindow");
		window_list_.Add("RankWindow");
		window_list_.Add("SetNameWindow");
	}

	public override void OnEnter()
	{
		base.OnEnter();
		Logger.Debug("Enter {0} state.", Name());
		// The manager must exist before Init, Prepare and the per-frame Update reach its Instance.
		Module<KupaoModeMgr>.Create();
		Module<KupaoModeMgr>.Instance.Init(Alloc());
		Module<KupaoModeMgr>.Instance.KupaoMode.Prepare();
		// Subscribed before LoadScene so a load that completes quickly still reaches the handler.
		Singleton<SceneMgr>.Instance.on_scene_loaded_event += OnSceneLoaded;
		LoadingWindow.Instance.Open();
		Singleton<SceneMgr>.Instance.LoadScene(sceneName, delegate(int progress)
		{
			LoadingWindow.Instance.SetProgress(progress);
		});
		CacheData();
	}

	private void OnSceneLoaded(string scene_name)
	{
		if (scene_name.Equals(sceneName))
		{
			// Unsubscribing on the first match keeps Start from running again on later scene
			// loads.
			Singleton<SceneMgr>.Instance.on_scene_loaded_event -= OnSceneLoaded;
			Module<KupaoModeMgr>.Instance.KupaoMode.Start();
			// Closes the result window of the active mode; if both flags were set, only the
			// infinite branch runs.
			if (Module<KupaoModeMgr>.Instance.infiniteMode)
			{
				SingletonWindow<KupaoResultWindow>.Instance.Close();
			}
			else if (Module<KupaoModeMgr>.Instance.taskMode)
			{
				SingletonWindow<LevelResultWindow>.Instance.Close();
			}
		}
	}

	public override void OnExit()
	{
		Logger.Debug("Exit {0} state.", Name());
		Module<KupaoModeMgr>.Destroy();
		Singleton<CachePools>.Instance.Clear();
		Utils.SetFogData(false, null);
		SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.enabled = true;
		SoundManager.StopMusic();
		base.OnExit();
	}

	public override void Update()
	{
		Module<KupaoModeMgr>.Instance.Update();
	}

	private void CacheData()
	{
		Singleton<AssetMgr>.Instance.LoadSound("get_gold1", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold2", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold3", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold4", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold5", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold6", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold7", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_gold8", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut1", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut2", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut3", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut4", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut5", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut6", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut7", null);
		Singleton<AssetMgr>.Instance.LoadSound("get_doughnut8", null);
		// Names already requested are kept here so an effect shared by several item or buff
		// configs is loaded only once.
		List<string> loadedPrefabs = new List<string>(100);
		ConfigItemDataMgr.Loop(delegate(ConfigItemData cid)
		{
			if (!string.IsNullOrEmpty(cid.hit_effect) && loadedPrefabs.FindIndex((string s) => s == cid.hit_effect) < 0)
			{
				loadedPrefabs.Add(cid.hit_effect);
				Singleton<AssetMgr>.Instance.LoadEffect(cid.hit_effect, delegate(GameObject prefab)
				{
					// Allocating and at once freeing an instance seeds the pool with one object of
					// this prefab for later reuse.
					Singleton<CachePools>.Instance.Free(Singleton<CachePools>.Instance.Alloc(prefab, null));
				}, true);
			}
			if (!string.IsNullOrEmpty(cid.hit_ui_effect) && loadedPrefabs.FindIndex((string s) => s == cid.hit_ui_effect) < 0)
			{
				loadedPrefabs.Add(cid.hit_ui_effect);
				Singleton<AssetMgr>.Instance.LoadEffect(cid.hit_ui_effect, delegate(GameObject prefab)
				{
					Singleton<CachePools>.Instance.Free(Singleton<CachePools>.Instance.Alloc(prefab, null));
				}, true);
			}
			return false;
		});
		ConfigBuffDataMgr.Loop(delegate(ConfigBuffData cbd)
		{
			if (!string.IsNullOrEmpty(cbd.effect) && loadedPrefabs.FindIndex((string s) => s == cbd.effect) < 0)
			{
				loadedPrefabs.Add(cbd.effect);
				Singleton<AssetMgr>.Instance.LoadEffect(cbd.effect, delegate(GameObject prefab)
				{
					Singleton<CachePools>.Instance.Free(Singleton<CachePools>.Instance.Alloc(prefab, null));
				}, true);
			}
			return false;
		});
	}
}
