/// <summary>
/// Task variant of the run state: it keeps all entry, scene and exit logic from GameState_Kupao but
/// allocates a task mode, loads the "task" scene and registers the level result window instead.
/// </summary>
public class GameState_Task : GameState_Kupao
{
	public override string Name()
	{
		return "GameState_Task";
	}

	public override bool IsState(string name)
	{
		return "GameState_Task" == name;
	}

	protected override IKupaoMode Alloc()
	{
		return new KupaoModeTask();
	}

	protected override string sceneName => "task";

	protected override void AddWindowList()
	{
		window_list_.Add("HUDWindow");
		window_list_.Add("HUDPrepareWindow");
		window_list_.Add("LevelResultWindow");
		window_list_.Add("PurchaseWindow");
		window_list_.Add("StrengthenWindow");
	}
}
