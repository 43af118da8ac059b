/*
 * Builds a SendScorePktAck from the "sendrank?" reply. The reply's "rank" field becomes
 * player_rank and its "data" array becomes the leaderboard rows.
 */
using CodeTitans.JSon;

public class SendScorePktFactory : HttpPacketFactory
{
    public SendScorePktFactory() {}

    public override HttpPacketBase Create(IJSonObject json)
    {
        SendScorePktAck packet = new SendScorePktAck();
        packet.player_rank = json["rank"].Int32Value;
        IJSonObject arr = json["data"];

        // Rows are added in array order; every row must carry all five fields.
        for (int i = 0; i < arr.Count; i++ )
        {
            IJSonObject o = arr[i];
            RankInfo info = new RankInfo();
            info.name = o["name"].StringValue;
            info.device_id = o["device_id"].StringValue;
            info.score = o["score"].Int32Value;
            info.image_id = o["image_id"].Int32Value;
            info.rank = o["rank"].Int32Value;
            packet.rank_list.Add(info);
        }
        return packet;
    }

    public override string GetPacketAction()
    {
        return "sendrank?";
    }
}
