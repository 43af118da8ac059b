/*
 * Holds one daily-quest config row. Init parses the trigger_args JSON array into
 * trigger_args_list. GetMax then reads the quest's target count from that list according to the
 * trigger name. Init has to run before GetMax; ConfigDailyQuestDataMgr.Load calls it for each row.
 */
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigDailyQuestData : ConfigBase
{
    public int id;
    public string desc;
    public int type;
    public int reward_baseid;
    public int reward_num;
    public string trigger;
    public string trigger_args;
    public int open;
    public int sort_key;
    public int difficulty;
    public int difficulty_sort;
    public int which_ui;

    public List<int> trigger_args_list = new List<int>();

    /// <summary>
    /// Reads each array element as an Int32. If the reader returns null, the list stays empty.
    /// Calling Init a second time appends the values again.
    /// </summary>
    public void Init()
    {
        IJSonObject triggerArgsJson = new JSonReader().ReadAsJSonObject(trigger_args);
        if (triggerArgsJson != null)
        {
            for (int i = 0; i < triggerArgsJson.Count; ++i)
            {
                trigger_args_list.Add(triggerArgsJson[i].Int32Value);
            }
        }
    }

    /// <summary>
    /// Most triggers take their target from element 0. pick_up_item, pick_up_item_per_games and
    /// run_x_has_not_knock take it from element 1, so trigger_args "[5,20]" gives 20 for them. Any
    /// other trigger returns 0.
    /// </summary>
    public int GetMax()
    {
        switch (trigger)
        {
            case ConfigDailyQuestDataMgr.infinite_score:
                return trigger_args_list[0];
            case ConfigDailyQuestDataMgr.task_score:
                return trigger_args_list[0];
            case ConfigDailyQuestDataMgr.overtake_times:
                return trigger_args_list[0];
            case ConfigDailyQuestDataMgr.perfectstart_times:
                return trigger_args_list[0];
            case ConfigDailyQuestDataMgr.pick_up_item:
                return trigger_args_list[1];
            case ConfigDailyQuestDataMgr.qte_times:
                return trigger_args_list[0];
            case ConfigDailyQuestDataMgr.pick_up_item_per_games:
                return trigger_args_list[1];
            case ConfigDailyQuestDataMgr.run_x_has_not_knock:
                return trigger_args_list[1];
            default:
                break;
        }
        return 0;
    }
}
