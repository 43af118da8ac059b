/// <summary>
/// Request for the "exchange?" action, sending id as the query string.
/// </summary>
public class SendExchangeReq : HttpPacketBase
{
    public string id;

    public SendExchangeReq()
    {
        this.action_ = "exchange?";
    }

    public override string GetRequire()
    {
        return "id="+ id;
    }
}
