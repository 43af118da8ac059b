/*
 * Holds one daily task's id, saved progress num, target max and got flag (HaveGot is 1).
 * GetTemporaryNum combines the current run's progress from the KupaoData singleton with the saved
 * count without storing the result, picking the rule from the task config's trigger string; with
 * no KupaoData instance it returns num unchanged.
 */
using UnityEngine;
using CodeTitans.JSon;

public class TaskItemData
{
    public enum Get_Task_State { HaveGot = 1 }

    public int id;
    public int num;
    public int max;
    public int getTask;

    public TaskItemData() {}

    public TaskItemData(int _id, int _num, int _max, int _getTask)
    {
        id = _id;
        num = _num;
        max = _max;
        getTask = _getTask;
    }

    public int GetTemporaryNum()
    {
        if(Singleton<KupaoData>.Instance == null)
            return num;

        ConfigDailyQuestData taskCfg = ConfigDailyQuestDataMgr.Get(id);

        int tempNum;
        // Score triggers return the larger of num and the current score. The score counts only
        // when the infinite mode's type matches: NormalMode for infinite_score, any other type for
        // task_score. For example, num 500 with a score of 800 gives 800.
        switch(taskCfg.trigger)
        {
            case "infinite_score":
                tempNum =  Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().type== KupaoType.NormalMode ? Singleton<KupaoData>.Instance.GetTotalScore(true) : 0;
                return tempNum > num ? tempNum : num;

            case "task_score":
                tempNum = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().type!= KupaoType.NormalMode ? Singleton<KupaoData>.Instance.GetTotalScore(true) : 0;
                return tempNum > num ? tempNum : num;

            case "overtake_times":
                return num+Singleton<KupaoData>.Instance.numOvers;

            case "perfectstart_times":
                return num + Singleton<KupaoData>.Instance.perfectStartTimes;

            // Counter triggers add this run's count to num. pick_up_item_per_games instead keeps
            // the larger of num and this run's pickups of the item named by the first trigger
            // argument.
            case "pick_up_item":
                ItemData iData = Singleton<KupaoData>.Instance.FindItem(taskCfg.trigger_args_list[0]);
                if(iData != null)
                    return num+iData.num;
                return num;

            case "qte_times":
                return num+Singleton<KupaoData>.Instance.numQTEs;

            case "pick_up_item_per_games":
                iData = Singleton<KupaoData>.Instance.FindItem(taskCfg.trigger_args_list[0]);
                if(iData != null)
                    return iData.num >= num ? iData.num : num;
                return num;

            // Adds one if the first hit came at or past the distance argument, or if there was no
            // hit (0 or less) and the total run reached it. For example, with an argument of 1000,
            // no hit and a 1200 run, this gives num+1.
            case "run_x_has_not_knock":
                if(Singleton<KupaoData>.Instance.firstHitDistance >= taskCfg.trigger_args_list[0] 
                    || (Singleton<KupaoData>.Instance.firstHitDistance <= 0 && Singleton<KupaoData>.Instance.GetTotalDistance() >= taskCfg.trigger_args_list[0]))
                    return num+1;
                else
                    return num;

            default:
            break;
        }

        return num;
    }
}
