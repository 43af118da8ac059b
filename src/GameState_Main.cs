/*
 * Main-menu state. It creates the main manager and shows loading progress while the main scene
 * loads. On the matching scene-loaded event it sets up the model camera, opens the main windows
 * and starts background music. If the loading window does not report a login, it starts one
 * through the plugin request and switches the loading window to its login view instead of closing
 * it. Exit stops looping audio and music.
 */
using System;
using UnityEngine;

public class GameState_Main : GameState
{
	public override string Name()
	{
		return "GameState_Main";
	}

	public override bool IsState(string name)
	{
		return "GameState_Main" == name;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		Module<MainManager>.Create();
		Logger.Debug("Enter GameState_Main state.");
		Singleton<SceneMgr>.Instance.on_scene_loaded_event += OnSceneLoaded;
		LoadingWindow.Instance.Open();
		Singleton<SceneMgr>.Instance.LoadScene("main", delegate(int progress)
		{
			LoadingWindow.Instance.SetProgress(progress);
		});
	}

	private void OnSceneLoaded(string scene_name)
	{
		if (scene_name.Equals("main"))
		{
			// Removing the handler on the first match makes this setup run once per entry into the
			// state.
			Singleton<SceneMgr>.Instance.on_scene_loaded_event -= OnSceneLoaded;
			SingletonMonoBehaviour<CameraMgr>.Instance.SetModelCamera(new Vector3(-1.57f, 3.66f, 22f), new Vector3(0.9999998f, 179.9f, 0f), 20, 4f, 4000f);
			SingletonWindow<MainWindow>.Instance.Open();
			SingletonWindow<MainFrameTopWindow>.Instance.Open();
			SoundManager.PlayMusic("bg_0");
			if (LoadingWindow.Instance.Logined)
			{
				LoadingWindow.Instance.Close();
			}
			else
			{
				Logger.Debug("LoadingWindow.Instance.Logined == " + LoadingWindow.Instance.Logined);
				PluginRequest.Instance.Login();
				LoadingWindow.Instance.ShowLogin(true);
			}
			// Passing null clears the curve targets, so unless TerrainCurved is in manual mode its
			// offset returns to zero here.
			TerrainCurved.Instance.SetOffset(null);
		}
	}

	public override void OnExit()
	{
		Logger.Debug("Exit GameState_Main state.");
		SoundManager.StopLoopAudioPlay();
		SoundManager.StopLoopAudioPlay();
		SoundManager.StopMusic();
		base.OnExit();
	}

	public override void Update()
	{
	}

	protected override void AddWindowList()
	{
		window_list_.Add("MainWindow");
		window_list_.Add("MainFrameTopWindow");
		window_list_.Add("MapWindow");
		window_list_.Add("StarRewardWindow");
		window_list_.Add("StrengthenWindow");
		window_list_.Add("SignGiftWindow");
		window_list_.Add("LevelupWindow");
		window_list_.Add("TaskWindow");
		window_list_.Add("PurchaseWindow");
		window_list_.Add("ShopWindow");
		window_list_.Add("ClothesWindow");
		window_list_.Add("RankWindow");
		window_list_.Add("SettingWindow");
		window_list_.Add("KupaoShopWindow");
		window_list_.Add("SetNameWindow");
		window_list_.Add("LuckyWheelWindow");
		window_list_.Add("GiftBagMainWindow");
		window_list_.Add("MonthcardWindow");
	}
}
