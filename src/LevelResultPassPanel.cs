/*
 * Drives the level-passed summary panel: the caller pushes score, gold, ttq and bonus values in
 * through the Refresh methods, and RefreshFirstPassReward fills two objective reward slots from
 * the current Kupao dungeon. Each slot shows its objective description and a star. For a met
 * objective with a nonzero reward, the slot either grants the item once and records the claim in
 * GameData, or hides the reward parts when a claim record already exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelResultPassPanel
{

    private int StartScore = 0;
    private GameObject m_panel;
    private GameObject m_first_reward;
    private GameObject m_reward_star;
    private UILabel lb_score;
    private UILabel lb_score_add;
    private UILabel lb_reward_GoldNum;
    private UILabel lb_gold_add;
    private UILabel lb_ttq_num;
    private UISprite[] reward_icons;
    private UILabel[] reward_nums;
    private UILabel[] reward_desc;
    private UISprite[] reward_star;
    private UILabel[] reward_lb;
    private UISprite first_reward_icon;
    private UILabel first_reward_num;
    /// <summary>
    /// Slot roots item0 and item1, each shown and stripped of its background sprite per objective.
    /// </summary>
    private List<GameObject> rewards = new List<GameObject>();
    private UILabel lb_scoreshadow;
    private GameObject sp_gold;
    private GameObject sp_ttq;

    public LevelResultPassPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        lb_score = Utils.Find<UILabel>(m_panel, "lb_score");
        lb_scoreshadow = Utils.Find<UILabel>(m_panel, "lb_score/lb_scoreshadow");
        lb_score_add = Utils.Find<UILabel>(m_panel, "lb_score/lb_score_add");
        lb_reward_GoldNum = Utils.Find<UILabel>(m_panel, "sp_gold/lb_gold_num");
        lb_gold_add = Utils.Find<UILabel>(m_panel, "sp_gold/lb_gold_add");
        lb_ttq_num = Utils.Find<UILabel>(m_panel, "sp_ttq/lb_ttq_num");
        m_first_reward = Utils.Find(m_panel, "lb_first_pass");
        m_reward_star = Utils.Find(m_panel, "lb_star_reward");
        sp_gold = Utils.Find(m_panel, "sp_gold");
        sp_ttq = Utils.Find(m_panel, "sp_ttq");

        // Exactly two reward slots (item0, item1) are looked up, so the reward list in
        // RefreshFirstPassReward may hold at most two entries, since its index i selects both the
        // reward and the slot.
        reward_icons = new UISprite[2];
        reward_nums = new UILabel[2];
        reward_lb = new UILabel[2];
        reward_desc = new UILabel[2];
        reward_star = new UISprite[2];
        for (int i = 0; i < 2; i++)
        {
            reward_icons[i] = Utils.Find<UISprite>(m_panel, string.Format("lb_star_reward/item{0}/icon", i));
            reward_nums[i] = Utils.Find<UILabel>(m_panel, string.Format("lb_star_reward/item{0}/num", i));
            reward_lb[i] = Utils.Find<UILabel>(m_panel, string.Format("lb_star_reward/item{0}/jiangl", i));
            reward_desc[i] = Utils.Find<UILabel>(m_panel, string.Format("lb_star_reward/item{0}/dec", i));
            reward_star[i] = Utils.Find<UISprite>(m_panel, string.Format("lb_star_reward/item{0}/star", i));
            GameObject tmp = Utils.Find(m_panel, string.Format("lb_star_reward/item{0}", i));
            rewards.Add(tmp);
        }
        first_reward_icon = Utils.Find<UISprite>(m_panel, "lb_first_pass/item/icon");
        first_reward_num = Utils.Find<UILabel>(m_panel, "lb_first_pass/item/num");
        m_first_reward.SetActive(false);
    }

    /// <summary>
    /// Score text goes to both the label and its shadow copy so the two stay identical.
    /// </summary>
    public void RefreshScore(string score)
    {
        lb_score.text = score;
        lb_scoreshadow.text = score;
    }

    /// <summary>
    /// Setting a value also activates its container, so the gold or ttq group appears once it has
    /// content.
    /// </summary>
    public void RefreshGoldNum(string goldNum)
    {
        lb_reward_GoldNum.text = goldNum;
        sp_gold.gameObject.SetActive(true);
    }

    public void RefreshTTQNum(string ttqNum)
    {
        lb_ttq_num.text = ttqNum;
        sp_ttq.SetActive(true);
    }

    /// <summary>
    /// Bonus percentages are floored before formatting, so 12.7 shows "+12%".
    /// </summary>
    public void RefreshScoreAddNum(float scoreAdd)
    {
        lb_score_add.text = string.Format("+{0}%", Mathf.FloorToInt(scoreAdd));
    }

    public void RefreshGoldAddNum(float goldAdd)
    {
        lb_gold_add.text = string.Format("+{0}%", Mathf.FloorToInt(goldAdd));
        lb_gold_add.gameObject.SetActive(true);
    }

    public void RefreshFirstPassReward()
    {
        List<ConfigDungeonData.Reward> rewardList2 = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData
           .GetReward(ConfigDungeonData.RewardType.NormalSuccess);

        // Objective numbers are 1-based, so reward i belongs to objective i + 1 for status,
        // description and claim record.
        for (int i = 0; i < rewardList2.Count; i++)
        {
            Logger.Debug("Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(i + 1)  = " + Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(i + 1));
            if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(i + 1))
            {
                ConfigDungeonData.Reward reward = rewardList2[i];
                // Zero-count rewards show only the description with an unlit star, even when the
                // objective is met.
                if (reward.count != 0)
                {
                    reward_icons[i].spriteName = ConfigItemDataMgr.Get(rewardList2[i].item_id).icon;
                    reward_nums[i].text = string.Format("{0}", rewardList2[i].count);
                    reward_desc[i].text = string.Format("{0}",
                        Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetDescription(i + 1));
                    reward_star[i].spriteName = "ico-star001";
                    reward_lb[i].gameObject.SetActive(true);

                    rewards[i].SetActive(true);
                    Logger.Debug("rewardList2[i].item_id = " + rewardList2[i].item_id + " rewardList2[j].count = " + rewardList2[i].count);
                    // A stored reward_num other than 0 means this objective's reward was claimed
                    // before: the slot keeps its lit star and description but hides the icon,
                    // count, label and background sprite.
                    DungeonRewardData dungeonRewardData =
                            GameData.GetDungeonRewardDataById(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id, (i + 1));
                    if (dungeonRewardData != null && dungeonRewardData.reward_num != 0)
                    {
                        rewards[i].GetComponent<UISprite>().enabled = false;
                        reward_nums[i].gameObject.SetActive(false);
                        reward_icons[i].gameObject.SetActive(false);
                        reward_lb[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        // First claim: the item is added and reported, and the claim record is set
                        // to 1, so later calls for this dungeon and objective take the hidden
                        // branch above instead of granting again.
                        GameData.AddItem(rewardList2[i].item_id, rewardList2[i].count);
                        PluginRequest.Instance.GetItem(rewardList2[i].item_id.ToString(), ConfigItemDataMgr.Get(rewardList2[i].item_id).name,
                            rewardList2[i].count, "首次达到目标获得");
                        GameData.SetDungeonRewardData(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id, (i + 1), 1);
                    }
                }
                else
                {
                    reward_desc[i].text = string.Format("{0}",
                        Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetDescription(i + 1));
                    reward_star[i].spriteName = "ico-star002";
                    reward_lb[i].gameObject.SetActive(false);
                    reward_nums[i].gameObject.SetActive(false);
                    reward_icons[i].gameObject.SetActive(false);

                    rewards[i].SetActive(true);
                    rewards[i].GetComponent<UISprite>().enabled = false;
                }

            }
            else
            {
                // Unmet objective: the description shows with an unlit star, and the icon, count,
                // label and background sprite are hidden.
                reward_desc[i].text = string.Format("{0}",
                        Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetDescription(i + 1));
                reward_star[i].spriteName = "ico-star002";
                reward_lb[i].gameObject.SetActive(false);
                reward_nums[i].gameObject.SetActive(false);
                reward_icons[i].gameObject.SetActive(false);

                rewards[i].SetActive(true);
                rewards[i].GetComponent<UISprite>().enabled = false;
            }
        }
    }
}
