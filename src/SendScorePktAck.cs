/*
 * Reply to the "sendrank?" action: the leaderboard rows, starting empty, and the player's own
 * rank.
 */
using System.Collections.Generic;

public class SendScorePktAck : HttpPacketBase
{
    public List<RankInfo> rank_list;
    public int player_rank;

    public SendScorePktAck()
    {
        this.action_ = "sendrank?";
        rank_list = new List<RankInfo>();
    }
}
