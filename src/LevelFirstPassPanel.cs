/*
 * Shows the first-clear reward popup for the current Kupao dungeon and grants those rewards as it
 * opens; clicking its Black backdrop hides it and asks LevelResultWindow to switch to its result
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelFirstPassPanel
{
    private GameObject m_panel;
    private UISprite icon;
    private UILabel num;

    public LevelFirstPassPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    public void Init()
    {
        icon = Utils.Find<UISprite>(m_panel, "Ico");
        num = Utils.Find<UILabel>(m_panel, "Ico/num");
        UIEventListener.Get(Utils.Find(m_panel, "Black")).onClick = CloseFirstRewardPanel;

    }

    public void ShowFirstReward(bool isShow)
    {
        if (isShow)
        {
            // Each FirstSuccess reward is added to GameData and reported whenever the popup is
            // shown, so every call with true grants again. The single icon and count are
            // overwritten on each pass, leaving the last reward on display.
            List<ConfigDungeonData.Reward> rewardList = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData
            .GetReward(ConfigDungeonData.RewardType.FirstSuccess);
            List<ItemData> itemDataList = new List<ItemData>();
            for (int i = 0; i < rewardList.Count; i++)
            {
                ItemData itemData = new ItemData();
                itemData.id = rewardList[i].item_id;
                itemData.num = rewardList[i].count;
                itemDataList.Add(itemData);
                GameData.AddItem(itemData.id, itemData.num);
                PluginRequest.Instance.GetItem(itemData.id.ToString(), ConfigItemDataMgr.Get(itemData.id).name, itemData.num, "首通奖励");
                icon.spriteName = ConfigItemDataMgr.Get(rewardList[i].item_id).icon;
                num.text = string.Format("{0}", rewardList[i].count);
            }
            m_panel.SetActive(true);
        }
        else
        {
            m_panel.SetActive(false);
        }
    }

    void CloseFirstRewardPanel(GameObject go)
    {
        // Closing always hands control back to the result panel.
        m_panel.SetActive(false);
        SingletonWindow<LevelResultWindow>.Instance.SwtichToResultPanel();
    }
}
