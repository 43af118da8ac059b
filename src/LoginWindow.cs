/*
 * Full-layer login window loaded from the "LoginWindow" bundle. Clicking its login button switches
 * the game state to "GameState_Main".
 */
using UnityEngine;

public class LoginWindow : SingletonWindow<LoginWindow>
{
    public LoginWindow()
        : base(WindowDef.LayerType.Full)
    {
    }
    public override string Bundle
    {
        get
        {
            return "LoginWindow";
        }
    }
    protected override void OnStart()
    {
        base.OnStart();
        Register("AnchorBottom/BTN-Login").onClick = OnClickLogin;
    }
    void OnClickLogin(GameObject go)
    {
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
        Logger.Debug("OnClickLogin()--------------");
    }
}
