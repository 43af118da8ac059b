/*
 * Parses a comma-separated debug command typed into an input field and applies it directly to
 * GameData fields or GameData methods. The constructor only hides the panel; Init finds the input
 * and send button and registers the click handler. The first comma field names the command and the
 * rest are its arguments, read with int.Parse. A parse failure or a missing index is caught by the
 * outer catch, which logs an error and clears the input, just as an unknown command does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainWindow_GM : DialogBase
{
    private UIInput InputGM;
    private GameObject BtnSendGM;

    public MainWindow_GM(GameObject go)
        : base(go)
    {
        go.SetActive(false);
    }

    private void Init()
    {
        //GM
        BtnSendGM = Find("Btn_Send_GM/BTN");
        InputGM = Find<UIInput>("Input_GM/Input");
        Register(BtnSendGM).onClick = OnClickSendGM;
    }

    private void OnClickSendGM(GameObject go)
    {
        Logger.Debug("OnClickSendGM");
        // An empty input is ignored before any splitting.
        if (InputGM.value.Equals(string.Empty))
            return;
        string[] gmArr = InputGM.value.Split(',');
        if (gmArr.Length < 1)
            return;

        try
        {
            // A known command with too few arguments does nothing and reports no error, because
            // each case only checks the length and skips its action.
            switch (gmArr[0])
            {
                //##常用
                case "-gold"://减加金币  参数:【数量】
                    // "-gold,100" adds 100 to gold, and a negative value such as "-gold,-50"
                    // subtracts. The "eq" variants assign the value instead of adding it.
                    if (gmArr.Length >= 2)
                        GameData.gold += int.Parse(gmArr[1]);
                    break;
                case "-eqgold"://设置金币  参数:【数量】
                    if (gmArr.Length >= 2)
                        GameData.gold = int.Parse(gmArr[1]);
                    break;
                case "-diamond":
                    if (gmArr.Length >= 2)
                        GameData.diamond += int.Parse(gmArr[1]);
                    break;
                case "-eqdiamond":
                    if (gmArr.Length >= 2)
                        GameData.diamond = int.Parse(gmArr[1]);
                    break;
                case "-additem": //添加道具  参数:【道具id】【道具数量】...
                    if (gmArr.Length > 1)
                    {
                        List<ItemData> itemDatas = new List<ItemData>();
                        // Arguments are read as id,count pairs. "-additem,5,3,7,1" splits into 5
                        // fields, so (5-1)/2 = 2 pairs, (5,3) and (7,1). A trailing id without a
                        // count is dropped.
                        for (int i = 0; i < (gmArr.Length - 1) / 2; i++)
                        {
                            itemDatas.Add(new ItemData(int.Parse(gmArr[i * 2 + 1]), int.Parse(gmArr[i * 2 + 2])));
                        }

                        GameData.AddItem(itemDatas);
                    }
                    break;
                case "-setitem":  //设置已有道具的数量 参数:【道具id】【道具数量】
                    if (gmArr.Length >= 3)
                    {
                        GameData.SetItemNum(int.Parse(gmArr[1]), int.Parse(gmArr[2]));
                    }
                    break;
                // A player whose level is 0 counts as absent. "-addplayer" sets level 1 only when
                // the level is 0, while remove and set-level act only when it is not.
                case "-addplayer":
                    if (gmArr.Length >= 2)
                    {
                        if (GameData.GetPlayerLevel(int.Parse(gmArr[1])) == 0)
                        {
                            GameData.SetPlayerLevel(int.Parse(gmArr[1]), 1);
                        }
                    }
                    break;
                case "-removeplayer":
                    if (gmArr.Length >= 2)
                    {
                        if (GameData.GetPlayerLevel(int.Parse(gmArr[1])) != 0)
                        {
                            GameData.RemovePlayer(int.Parse(gmArr[1]));
                        }
                    }
                    break;
                case "-setplayerlevel":
                    if (gmArr.Length >= 3)
                    {
                        if (GameData.GetPlayerLevel(int.Parse(gmArr[1])) != 0)
                        {
                            GameData.SetPlayerLevel(int.Parse(gmArr[1]), int.Parse(gmArr[2]));
                        }
                    }
                    break;
                case "-setdungeonstar":
                    // Needs four numeric arguments after the name, which are passed in order to
                    // SetDungeonStar.
                    if (gmArr.Length >= 5)
                    {
                        GameData.SetDungeonStar(int.Parse(gmArr[1]), int.Parse(gmArr[2]), int.Parse(gmArr[3]), int.Parse(gmArr[4]));
                    }
                    break;
                case "-cleardungeonstar"://清除关卡进度
                    if (gmArr.Length >= 1)
                    {
                        // Resets cur to 0 and then has CheckDungeon run against that value.
                        GameData.dungeonData.cur = 0;
                        GameData.CheckDungeon();
                    }
                    break;
                case "-tili":
                    if (gmArr.Length >= 2)
                    {
                        GameData.globalData.tili = int.Parse(gmArr[1]);
                    }
                    break;
                case "-task":  //设置任务 参数 任务id 任务进度
                    if (gmArr.Length >= 3)
                    {
                        int taskid = int.Parse(gmArr[1]);
                        int num = int.Parse(gmArr[2]);
                        GameData.SetTaskNum(taskid, num);
                    }
                    break;
                case "-resettask":
                    GameData.ClearAllTasks();
                    break;
                case "-addclothes"://添加衣服 参数 职业id 衣服id
                    if (gmArr.Length >= 3)
                    {
                        int job = int.Parse(gmArr[1]);
                        int clothes = int.Parse(gmArr[2]);
                        GameData.AddClothes(job, clothes);
                    }
                    break;
                case "-resetwheeltime":
                    if (gmArr.Length >= 1)
                    {
                        GameData.wheelData.Last_Wheel_TimeStamp = 0;
                    }
                    break;
                //----签到
                case "-login_reward_reset":
                    // Moves the stored sign timestamp back by 24*60*60 = 86400, one day if it
                    // counts seconds. The month-card reward reset below shifts its timestamp the
                    // same way.
                    GameData.signData.Login_Reward_TimeStamp = GameData.signData.Login_Reward_TimeStamp - 24 * 60 * 60;
                    break;
                case "-login_reward_day":
                    // A value of 2 or more sets Login_Reward_Day to 0 and Login_Interrupt to 1. A
                    // smaller value is subtracted from Login_Reward_Day, so "-login_reward_day,1"
                    // takes one day off.
                    if (gmArr.Length >=2)
                    {
                        if (int.Parse(gmArr[1]) >= 2)
                        {
                            GameData.signData.Login_Reward_Day = 0;
                            GameData.signData.Login_Interrupt = 1;
                        }
                        else
                        {
                            GameData.signData.Login_Reward_Day = GameData.signData.Login_Reward_Day - int.Parse(gmArr[1]);
                        }
                    }
                    break;
                //日卡
                case "-month_card_reset":
                    GameData.globalData.monthcard_flag = 0;
                    // The top-left buttons are refreshed right away so the month-card marker
                    // follows the changed flag or timestamp.
                    SingletonWindow<MainWindow>.Instance.btns_tl.Reflesh();
                    break;
                case "-month_card_reward_reset":
                    GameData.globalData.monthcard_reward_timestamp = GameData.globalData.monthcard_reward_timestamp - 24 * 60 * 60;
                    SingletonWindow<MainWindow>.Instance.btns_tl.Reflesh();
                    break;

                case "-guideid":
                    if (gmArr.Length >= 2 )
                    {
                        GameData.guideData.guide_id = int.Parse(gmArr[1]);
                    }                                    
                    break;
                // Unknown commands log the same error as a failed parse and clear the input.
                // Commands that succeed leave the text in place so it can be sent again.
                default:
                    Logger.Error("GM命令错误");
                    InputGM.value = string.Empty;
                    break;
            }
        }
        catch
        {
            Logger.Error("GM命令错误");
            InputGM.value = string.Empty;
        }
    }
    public void Reflesh()
    {

    }
}
