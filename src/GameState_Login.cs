/*
 * Login state. On entry it subscribes to scene loads and initialises the resource config, whose
 * callback closes the loading window and loads the login scene. Once that scene reports loaded,
 * the handler unsubscribes and opens the login window.
 */
using System;

public class GameState_Login : GameState
{
	public override string Name()
	{
		return "GameState_Login";
	}

	public override bool IsState(string name)
	{
		return "GameState_Login" == name;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		Singleton<SceneMgr>.Instance.on_scene_loaded_event += OnSceneLoaded;
		Singleton<AssetMgr>.Instance.InitResourceCfg(delegate
		{
			LoadingWindow.Instance.Close();
			Singleton<SceneMgr>.Instance.LoadScene("login");
		});
	}

	private void OnSceneLoaded(string scene_name)
	{
		if (scene_name.Equals("login"))
		{
			Singleton<SceneMgr>.Instance.on_scene_loaded_event -= OnSceneLoaded;
			SingletonWindow<LoginWindow>.Instance.Open();
		}
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void Update()
	{
	}

	protected override void AddWindowList()
	{
		window_list_.Add("LoginWindow");
	}
}
