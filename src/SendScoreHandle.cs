/*
 * Handles the reply to the "sendrank?" action. It closes the busy window, copies the leaderboard
 * rows and the player's rank into GameData, and then shows the result in a way that depends on the
 * current scene.
 */
using System.Collections.Generic;

public class SendScoreHandle : HttpHandleBase
{
    public SendScoreHandle() {}

    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();
        SendScorePktAck ack = packet as SendScorePktAck;

        GameData.SetRankDatas(new List<RankInfo>(ack.rank_list));
        GameData.globalData.lastRank = ack.player_rank;
        // In "main", a SetNameWindow that is already open is refreshed instead of opening
        // RankWindow. In "kupao" RankWindow opens, and in any other scene no window opens.
        if (SceneMgr.Instance.CurrentSceneName == "main")
        {
            if (SingletonWindow<SetNameWindow>.Instance.IsOpened)
            {
                SingletonWindow<SetNameWindow>.Instance.RefreshNewName();
            }
            else
            {
                SingletonWindow<RankWindow>.Instance.Open();
            }
        }
        else if(SceneMgr.Instance.CurrentSceneName == "kupao")
        {
            SingletonWindow<RankWindow>.Instance.Open();
        }

        return true;
    }

    public override string GetAction()
    {
        return "sendrank?";
    }
}
