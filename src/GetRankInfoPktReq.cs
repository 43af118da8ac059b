/// <summary>
/// Rank request; its query string is "id=" followed by the id field.
/// </summary>
public class GetRankInfoPktReq : HttpPacketBase
{
	public string id;

	public GetRankInfoPktReq()
	{
		action_ = "getrank?";
	}

	public override string GetRequire()
	{
		return "id=" + id;
	}
}
