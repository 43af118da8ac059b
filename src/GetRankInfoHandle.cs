/// <summary>
/// Applies a rank reply: closes the busy indicator, stores a copy of the rank list and the player's
/// own rank in GameData, then opens the rank window.
/// </summary>
public class GetRankInfoHandle : HttpHandleBase
{
	public override bool Excute(HttpPacketBase packet)
	{
		BusyWindow.Instance.Close();
		GetRankInfoPktAck getRankInfoPktAck = packet as GetRankInfoPktAck;
		GameData.SetRankDatas(new System.Collections.Generic.List<RankInfo>(getRankInfoPktAck.rank_list));
		GameData.globalData.lastRank = getRankInfoPktAck.player_rank;
		SingletonWindow<RankWindow>.Instance.Open();
		return true;
	}

	public override string GetAction()
	{
		return "getrank?";
	}
}
