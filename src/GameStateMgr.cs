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
        if (m_state != null)
        {
            m_state.OnExit();
        }
        m_state = (GameState)Activator.CreateInstance(type);
        m_state.OnEnter();
    }

    public void Update()
    {
        if (m_state != null)
        {
            m_state.Update();
        }
    }
}
