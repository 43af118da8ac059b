/// <summary>
/// Reply to the "currentTime" action, holding the server timestamp as an int.
/// </summary>
public class SyncTimePktAck : HttpPacketBase
{
    public int timestamp;

    public SyncTimePktAck()
    {
        this.action_ = "currentTime";
    }
}
