/// <summary>
/// Handles the "currentTime" reply. It closes the busy window and returns false on a nonzero
/// error_code. Otherwise it sets the game clock from the timestamp and opens SignGiftWindow.
/// </summary>
public class SyncTimeHandle : HttpHandleBase
{
    public SyncTimeHandle() { }

    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        SyncTimePktAck ack = packet as SyncTimePktAck;
        if (ack.error_code != 0)
        {
            return false;
        }

        Clock.Instance.SetGameTime(ack.timestamp);

        SingletonWindow<SignGiftWindow>.Instance.Open();   

        return true;
    }

    public override string GetAction()
    {
        return "currentTime";
    }
}
