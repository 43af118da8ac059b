using System.Collections.Generic;

/// <summary>
/// A game state with the windows it uses. Entering registers them with WindowManager; exiting
/// releases them, together with any other window opened meanwhile that is not a global one.
/// </summary>
public abstract class GameState
{
    protected List<string> window_list_ = new List<string>();

    public abstract string Name();

    public abstract bool IsState(string name);

    protected virtual void AddWindowList()
    {
    }

    public virtual void OnEnter()
    {
        window_list_.Clear();
        AddWindowList();
        foreach (string window in window_list_)
        {
            Singleton<WindowManager>.Instance.GetWindow(window);
        }
    }

    public virtual void OnExit()
    {
        Singleton<WindowManager>.Instance.ReleaseStateWindows();
    }

    public virtual void Update()
    {
    }
}
