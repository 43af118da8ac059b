/// <summary>
/// Exchange-info request; its query string is "id=" followed by the id field.
/// </summary>
public class GetExchangeInfoReq : HttpPacketBase
{
	public string id;

	public GetExchangeInfoReq()
	{
		action_ = "get_exchange_info?";
	}

	public override string GetRequire()
	{
		return "id=" + id;
	}
}
