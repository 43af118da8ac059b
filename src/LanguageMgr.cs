/*
 * Holds fixed Chinese title strings as compile-time constants, one per dialog or panel such as
 * sign-in rewards, message boxes, shop, rank list and tasks, so callers reference them by name
 * instead of repeating text.
 */
using UnityEngine;

public class LanguageMgr
{
    public const string Title_LoginReward = "签到奖励";
    public const string Title_MessageBox_Tips = "提示";
    public const string Titile_MesssageBox_Error = "错误";
    public const string Title_Exchange = "兑换";
    public const string Title_Setting = "设置";
    public const string Title_CreateName = "创建名字";
    public const string Title_Reward = "恭喜获得";
    public const string Title_Skills = "技能";
    public const string Title_GourdVine = "葫芦藤";
    public const string Title_Shop = "商店";
    public const string Title_Shop_BuyGold = "购买金币";
    public const string Title_Shop_BuyProp = "购买宝贝";
    public const string Title_Rank = "排行榜";
    public const string Title_task = "任务";
}
