using System;

/// <summary>
/// Runs one game state at a time. A state is made from its class name, so no state needs
/// registering.
/// </summary>
public class GameStateMgr : Singleton<GameStateMgr>
{
    private GameState m_state;

    /// <summary>
    /// Exits the current state, then enters the new one. The old state gets no Update after its
    /// exit.
    /// </summary>
    public void ChangeState(string name)
    {
        Type type = Type.GetType(name);
        if (type == null || !typeof(GameState).IsAssignableFrom(type))
        {
            Logger.Error("ChangeState - unknown state {0}", name);
            return;
        }
        GameState next = (GameState)Activator.CreateInstance(type);
        GameState old = m_state;
        m_state = null;
        if (old != null)
        {
            old.OnExit();
        }
        m_state = next;
        next.OnEnter();
    }

    public void Update()
    {
        if (m_state != null)
        {
            m_state.Update();
        }
    }
}
