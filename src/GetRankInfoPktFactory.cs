/*
 * Builds a rank reply from JSON. The top-level "rank" becomes the player's rank. Each element of
 * the "data" array becomes a RankInfo with name, device id, score, image id and rank, appended in
 * array order.
 */
using System.Collections.Generic;
using CodeTitans.JSon;

public class GetRankInfoPktAck : HttpPacketBase
{
	public List<RankInfo> rank_list;

	public int player_rank;

	public GetRankInfoPktAck()
	{
		action_ = "getrank?";
		// Starts empty so that an empty data array gives an empty list.
		rank_list = new List<RankInfo>();
	}
}
public class GetRankInfoPktFactory : HttpPacketFactory
{
	override public HttpPacketBase Create(IJSonObject json)
	{
		GetRankInfoPktAck getRankInfoPktAck = new GetRankInfoPktAck();
		getRankInfoPktAck.player_rank = json["rank"].Int32Value;
		IJSonObject iJSonObject = json["data"];
		for (int i = 0; i < iJSonObject.Count; i++)
		{
			IJSonObject iJSonObject2 = iJSonObject[i];
			RankInfo rankInfo = new RankInfo();
			rankInfo.name = iJSonObject2["name"].StringValue;
			rankInfo.device_id = iJSonObject2["device_id"].StringValue;
			rankInfo.score = iJSonObject2["score"].Int32Value;
			rankInfo.image_id = iJSonObject2["image_id"].Int32Value;
			rankInfo.rank = iJSonObject2["rank"].Int32Value;
			getRankInfoPktAck.rank_list.Add(rankInfo);
		}
		return getRankInfoPktAck;
	}

	public override string GetPacketAction()
	{
		return "getrank?";
	}
}
