/*
 * Wraps a result-screen panel, looking up its score, gold, bonus-percentage and best-score labels
 * once when constructed, then letting callers write text into them. After construction, the
 * Refresh methods can be called independently in any order.
 */
using UnityEngine;
using System.Collections.Generic;

public class KupaoResultPassPanel
{
    int StartScore;
    private GameObject m_panel;
    private GameObject m_first_reward;
    private GameObject m_reward_star;

    private UILabel lb_score;
    private UILabel lb_scoreshadow;
    private UILabel lb_score_add;

    private UILabel lb_reward_GoldNum;
    private UILabel lb_gold_add;

    private UILabel lb_high_score;

    List<GameObject> rewards = new List<GameObject>();
    public KupaoResultPassPanel(GameObject panel)
    {
        m_panel = panel;
        // All child lookups happen here, so every Refresh method depends on the panel containing
        // these child paths.
        Init();
    }

    void Init()
    {
        lb_score = m_panel.Find<UILabel>("lb_score");
        lb_scoreshadow = m_panel.Find<UILabel>("lb_score/lb_scoreshadow");
        lb_score_add = m_panel.Find<UILabel>("lb_score/lb_score_add");

        lb_reward_GoldNum = m_panel.Find<UILabel>("sp_gold/lb_gold_num");
        lb_gold_add = m_panel.Find<UILabel>("sp_gold/lb_gold_add");

        lb_high_score = m_panel.Find<UILabel>("Bestscore/score");

        m_first_reward = m_panel.Find("lb_first_pass");
        m_reward_star = m_panel.Find("lb_star_reward");
    }

    public void RefreshScore(string score)//刷新分数
    {
        lb_score.text = score;
        // The shadow label gets the same text so both layers show one value.
        lb_scoreshadow.text = score;
    }    
    public void RefreshGoldNum(string goldNum) //刷新金币数量
    {
        lb_reward_GoldNum.text = goldNum;
        // The gold label is switched on here, so it can stay hidden until an amount is supplied.
        lb_reward_GoldNum.gameObject.SetActive(true);
    }    
    public void RefreshAddNum(float goldAdd, float scoreAdd)//刷新倍率
    {
        // The int cast truncates, so a bonus of 12.9 shows as +12%.
        lb_gold_add.text = string.Format("+{0}%", (int)goldAdd);
        lb_score_add.text = string.Format("+{0}%",(int)scoreAdd);
    }

    public void RefreshHighScore()
    {
        // Reads the stored value on each call, so it shows whatever GameData holds at that moment.
        lb_high_score.text = string.Format("{0}", GameData.resultData.LastKuapoHighScore);
    }
}
