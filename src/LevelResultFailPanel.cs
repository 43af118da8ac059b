/*
 * Fills the failed-run summary: total coins, the current player level's gold bonus percent, and
 * the distance still left to the first objective's target.
 */
using UnityEngine;

public class LevelResultFailPanel
{
    private GameObject m_panel;
    private UILabel lb_gold_add;
    private UILabel lb_fail_GoldNum;
    private UILabel lb_desc;

    public LevelResultFailPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        lb_desc = Utils.Find<UILabel>(m_panel, "lb_desc");
        lb_gold_add = Utils.Find<UILabel>(m_panel, "sp_gold/lb_gold_add");
        lb_fail_GoldNum = Utils.Find<UILabel>(m_panel, "sp_gold/lb_gold_num");
    }

    public void RefreshTaskData()
    {
        lb_fail_GoldNum.text = string.Format("{0}", Singleton<KupaoData>.Instance.GetTotalCoins(true));
        var playerLvData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId,
            GameData.GetPlayerLevel(GameData.globalData.curPlayerId));
        lb_gold_add.text = string.Format("{0}%", playerLvData.add_gold);
        int curNum = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().GetObjectiveNum(0);
        int needNum = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetTargetNum(0);
        // Remaining distance is target minus progress for objective 0, so target 1000 with
        // progress 640 shows 360; progress past the target would show a negative number.
        lb_desc.text = string.Format("距离终点还有{0}米", needNum - curNum);
    }
}
