/*
 * Shows up to three daily tasks, rolls a new set once a day at a configured hour, and pays out a
 * task's reward when its button is clicked. OnStart finds the three slot objects and wires their
 * buttons. Each activation calls Reflesh, which first runs CheckData to regenerate tasks if due,
 * then fills each slot from GameData, and closes the window with a tip when no tasks exist.
 * CheckData is static, so it can be called without a window instance, and it does nothing until
 * the clock is synchronized. Clicking a finished, unclaimed task grants its item and marks it
 * claimed; clicking an unfinished one closes this window and opens the screen named by the quest's
 * which_ui.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TaskWindow:SingletonWindow<TaskWindow>
{
    /// <summary>
    /// Button look for a slot, as chosen in RefleshItem: CAN means finished but unclaimed, CANNOT
    /// means not finished, HAVE means already claimed.
    /// </summary>
    private enum BtnState
    {
        CAN=0,
        CANNOT=1,
        HAVE=2
    }
    GameObject BtnClose;
    UILabel LabTime;

    /// <summary>
    /// Slot objects bound to tasks 0, 1 and 2; their names end in the 1-based digit that
    /// OnClickReward parses.
    /// </summary>
    GameObject GiftItem1;
    GameObject GiftItem2;
    GameObject GiftItem3;


    /// <summary>
    /// Places the window on the Panel2 layer.
    /// </summary>
    public TaskWindow()
        : base(WindowDef.LayerType.Panel2)
    {
       

    }

    public override string Bundle
    {
        // Returns the same string as WindowDef.WindowType.Task.
        get { return "TaskWindow"; }
    }
    
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        // Data is rebuilt on every activation, not only the first, so a reset hour that passes
        // while the window is closed is picked up on reopening.
        if (active)
        {
            Reflesh();
            SoundManager.PlayAudio("sys_winpop");
        }
            
    }

    public void Reflesh()
    {
        // Shows the raw refresh-hour setting, the same key CheckData reads as an integer.
        LabTime.text=ConfigConstantDataMgr.Get("reflesh_task_time").value+string.Empty;
        // Must run before the slots are filled so they show any regenerated tasks.
        CheckData();
        // Slots past the task count get null, which hides them.
        RefleshItem(GiftItem1, (GameData.GetTaskNum() <= 0) ? null : GameData.GetTask(0));
        RefleshItem(GiftItem2, (GameData.GetTaskNum() <= 1) ? null : GameData.GetTask(1));
        RefleshItem(GiftItem3, (GameData.GetTaskNum() <= 2) ? null : GameData.GetTask(2));

        int task_num = GameData.GetFinishTaskNum();
        // Tasks can still be empty here if CheckData skipped because the clock was not synced, or
        // found no open quests; the window then closes itself after the tip.
        if (GameData.GetTaskNum() <= 0)
        {
            ConfigTipsData tip = ConfigTipsDataMgr.Get(10012);
            MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
            Close();
            return;
        }
    }

    /// <summary>
    /// CAN and CANNOT both keep the collider on, because clicks on an unfinished task navigate away
    /// in OnClickTask; HAVE turns the collider off and tints the button black, so no further clicks
    /// arrive.
    /// </summary>
    private void SetBtnState(GameObject btn,BtnState state)
    {
        switch (state)
        {
            case BtnState.CAN:
                btn.GetComponent<BoxCollider>().enabled = true;
                btn.GetComponent<UISprite>().spriteName = "btn-anniu001";
                btn.GetComponent<UISprite>().color = Color.white;

                btn.GetComponent<UIButtonColor>().defaultColor = Color.white;

                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().spacingX = 10;
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().text = (ConfigMultilingualDataMgr.Get(31).value);
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().gradientBottom = new Color(0.3f, 0.7f, 0.3f);
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().effectColor = new Color(0, 153 / 255f, 0);

                break;
            case BtnState.CANNOT:
                btn.GetComponent<BoxCollider>().enabled = true;
                btn.GetComponent<UISprite>().spriteName = "btn-anniu004";
                btn.GetComponent<UISprite>().color = Color.white;

                btn.GetComponent<UIButtonColor>().defaultColor = Color.white;

                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().spacingX = 10;
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().text = (ConfigMultilingualDataMgr.Get(32).value);
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().gradientBottom = new Color(0.585f, 0.738f, 0.914f);
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().effectColor = new Color(0, 0.4f, 0.9f);

                break;
            case BtnState.HAVE:
                btn.GetComponent<BoxCollider>().enabled = false;
                btn.GetComponent<UISprite>().spriteName = "btn-anniu001";
                btn.GetComponent<UISprite>().color = Color.black;

                btn.GetComponent<UIButtonColor>().defaultColor = Color.black;

                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().spacingX = 0;
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(33).value;
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().gradientBottom = new Color(127.5f / 255f, 127.5f / 255f, 127.5f / 255f);
                btn.transform.Find("desc").gameObject.GetComponent<UILabel>().effectColor = new Color(0.3f, 0.3f, 0.3f);
                break;
        }
    }

    private void RefleshItem(GameObject giftItem,TaskItemData taskItemData)
    {
        // A null task hides the whole slot and skips every lookup below.
        giftItem.SetActive(taskItemData != null);
        if (taskItemData == null)
        {
            return;
        }
        ConfigDailyQuestData data = ConfigDailyQuestDataMgr.Get(taskItemData.id);
        giftItem.transform.Find("desc").gameObject.GetComponent<UILabel>().text = data.desc;
        // Progress fraction, e.g. num 3 and max 5 gives 0.6; without the float casts this would be
        // integer division and give 0.
        giftItem.transform.Find("Slider/Sprite").gameObject.GetComponent<UISlider>().value = ((float)taskItemData.num / (float)taskItemData.max);
        giftItem.transform.Find("Slider/num").gameObject.GetComponent<UILabel>().text = string.Format("{0}/{1}", taskItemData.num, taskItemData.max);
        giftItem.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.reward_baseid).icon;
        giftItem.transform.Find("num").gameObject.GetComponent<UILabel>().text = ( string.Empty+data.reward_num);
        // Unfinished is tested first, and only a finished task is split by getTask, with 0 meaning
        // unclaimed; e.g. 5/5 with getTask 0 gives CAN, and 3/5 gives CANNOT whatever getTask is.
        SetBtnState(giftItem.transform.Find("btn").gameObject, taskItemData.num < taskItemData.max ? BtnState.CANNOT : (taskItemData.getTask == 0 ? BtnState.CAN : BtnState.HAVE));
    }

    /// <summary>
    /// Rolls up to three new tasks when none exist or when the configured reset hour has passed
    /// since the last roll.
    /// </summary>
    public static void CheckData()
    {
        if (!Clock.Instance.IsTimeSynchronized())
        {
            return;
        }
        bool checkFlag = false;

        // Hour of day, compared in local time, at which tasks reset.
        int reflesh_task_hours = ConfigConstantDataMgr.GetInt("reflesh_task_time");
       

        // The stored timestamp is in seconds; multiplying by 1000L turns it into a long
        // millisecond count so the product cannot overflow int.
        DateTime last_flesh = (Utils.UnixEpoch + TimeSpan.FromMilliseconds(GameData.taskData.Reflesh_Task_TimeStamp * 1000L)).ToLocalTime();
        DateTime compare_time=new DateTime();
        // Finds the first reset after the last roll: with hour 5, a roll at 03:00 gives 05:00 the
        // same day, while a roll at 10:00 gives 05:00 the next day.
        if (last_flesh.Hour < reflesh_task_hours)
        {
           compare_time = new DateTime(last_flesh.Year, last_flesh.Month, last_flesh.Day, reflesh_task_hours, 0, 0);
        }
        else
        {
            DateTime temp= last_flesh.AddDays(1);
            compare_time = new DateTime(temp.Year, temp.Month, temp.Day, reflesh_task_hours, 0, 0);
        }
        // Besides passing the reset time, the clock's seconds must also be past the stored
        // timestamp.
        checkFlag = Clock.Instance.dateTime > compare_time && Clock.Instance.seconds> GameData.taskData.Reflesh_Task_TimeStamp;
        if (GameData.GetTaskNum() <= 0 || checkFlag)
        {
            // The timestamp is written before the tasks are cleared and rerolled, so the next
            // check measures from this roll.
            GameData.taskData.Reflesh_Task_TimeStamp = (int)Clock.Instance.seconds;
            GameData.ClearAllTasks();

            // Drawn keys are removed from the pool, so no quest is picked twice, and the loop
            // stops when the pool runs out, possibly with fewer than three tasks.
            List<int> totalKeys = ConfigDailyQuestDataMgr.GetAll();
            List<int> typeList = new List<int>();
            // i advances only on an accepted quest; closed quests (open 0) and repeated types are
            // dropped without counting.
            for (int i = 0; i < 3 && totalKeys.Count > 0; )
            {
                int idx = UnityEngine.Random.Range(0, totalKeys.Count);
                int key = totalKeys[idx];
                totalKeys.RemoveAt(idx);
                ConfigDailyQuestData data = ConfigDailyQuestDataMgr.Get(key);
                if (data.open == 0)
                {
                    continue;
                }
                if (typeList.Contains(data.type))
                {
                    continue;
                }
                typeList.Add(data.type);
                ++i;
                // Each accepted quest is stored with its max from config and reported to the
                // plugin as a daily task.
                GameData.AddTask(key, 0, data.GetMax(), 0);
                PluginRequest.Instance.BeginTask(data.desc, DCTaskType.DC_Daily);
                Logger.Debug("BeginTask " + data.desc);
            }
        }
    }

    public override void Close()
    {
        base.Close();
    }
    /// <summary>
    /// Looks up the slots and labels by path and binds all three slot buttons to one shared
    /// handler.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        BtnClose = Find("AnchorCenter/Bg/Btn_close");
        GiftItem1 = Find("AnchorCenter/ItemList/GiftItem1");
        GiftItem2 = Find("AnchorCenter/ItemList/GiftItem2");
        GiftItem3 = Find("AnchorCenter/ItemList/GiftItem3");

        Register(BtnClose).onClick = OnClickClose;
        Register(GiftItem1.transform.Find("btn").gameObject).onClick = OnClickReward;
        Register(GiftItem2.transform.Find("btn").gameObject).onClick = OnClickReward;
        Register(GiftItem3.transform.Find("btn").gameObject).onClick = OnClickReward;
        LabTime = this.Find<UILabel>("AnchorCenter/Bg/time");
        this.Find<UILabel>("AnchorCenter/Bg/tip").text = ConfigMultilingualDataMgr.Get(29).value;
        this.Find<UILabel>("AnchorCenter/Bg/label").text = ConfigMultilingualDataMgr.Get(30).value;
    }
    private void OnClickReward(GameObject go)
    {
        // Parses the slot number from the parent's name, e.g. GiftItem2 gives 2, which OnClickTask
        // treats as 1-based.
        int index = int.Parse(go.transform.parent.name.Substring("GiftItem".Length));
       
        OnClickTask(index);
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    private void OnClickTask3(GameObject gt)
    {
        OnClickTask(3);
    }

    private void OnClickTask2(GameObject gt)
    {
        OnClickTask(2);
    }

    private void OnClickTask1(GameObject gt)
    {
        OnClickTask(1);
    }

    private void OnClickTask(int p)
    {
        SoundManager.PlayBtnClickSnd();
        // Claims and navigation are refused until the clock is synced; the tip shown is the same
        // one Reflesh uses when there are no tasks.
        if (!Clock.Instance.IsTimeSynchronized())
        {
            ConfigTipsData tip = ConfigTipsDataMgr.Get(10012);
            MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
            return;
        }
        // A slot number above the task count is ignored.
        if (GameData.GetTaskNum() < p)
        {
            return;
        }
        TaskItemData data = GameData.GetTask(p - 1);
        ConfigDailyQuestData dData = ConfigDailyQuestDataMgr.Get(data.id);
        if (data.num >= data.max)
        {
            // A reward already claimed is not granted again.
            if (GameData.IsTaskRewardHasGot(p - 1))
            {
                return;
            }
            List<ItemData> reward = new List<ItemData>();
            int itemId = dData.reward_baseid;
            int itemNum = dData.reward_num;
            reward.Add(new ItemData(itemId, itemNum));
            // The reward window opens and the item is added before the task is marked claimed;
            // Reflesh then restyles the button as HAVE.
            SingletonWindow<RewardWindow>.Instance.Open(reward);
            GameData.AddItem(itemId, itemNum);
            ConfigItemData cData= ConfigItemDataMgr.Get(itemId);
            // The plugin report is skipped when the item has no config entry, but the item is
            // still added.
            if (cData != null)
            {
                PluginRequest.Instance.GetItem(itemId.ToString(), cData.name, itemNum, "任务奖励");
            }
            GameData.SetTaskRewardHasGot(p - 1);
            Reflesh();
        }
        else
        {

           int id = ConfigDailyQuestDataMgr.Get(data.id).which_ui;
           // Routes to the screen that advances this quest: 1 starts a level, 2 starts WuJing, 3
           // opens level up; any other value leaves the window open and does nothing.
           switch (id)
           {
               case 1:
                // This window is closed before the target screen opens.
                Close();
                SingletonWindow<MainWindow>.Instance.btns_br.OnClickLevelStart(null);
                break;
               case 2:
                   Close();
                   SingletonWindow<MainWindow>.Instance.btns_br.OnClickWuJingStart(null);
                break;
               case 3:
                   Close();
                   SingletonWindow<MainWindow>.Instance.player.OnClickLevelup(null);
                break;
           }
        }
    }


}
