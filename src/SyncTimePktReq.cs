/// <summary>
/// Request for "currentTime", sending only what the base GetRequire returns.
/// </summary>
public class SyncTimePktReq : HttpPacketBase
{
    public SyncTimePktReq()
    {
        this.action_ = "currentTime";
    }

    public override string GetRequire()
    {
        return base.GetRequire() ;
    }
}
