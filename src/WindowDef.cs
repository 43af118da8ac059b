/// <summary>
/// Shared definitions used across the game: purchase results, clothing effects, objective types,
/// camera depths and names, game state and scene names, window layers and window names, fade
/// states, callback delegates, analytics enums, player data key strings, and a factory interface
/// for HTTP dispatchers. Almost all are plain constants or enums with no behavior. The DC enums are
/// passed to PluginRequest, as TaskWindow does with DC_Daily when it reports a new daily quest.
/// </summary>
public enum BuyResult
{
    Success,
    Fail,
    Interrupt
}

/// <summary>
/// Values run from 0 for Props_None to 10 for Props_Max, which equals the number of entries before
/// it.
/// </summary>
public enum ClothesProps
{
    Props_None,		//无功能	
    Props_Star,		//吃星星获得星星
    Props_Oil,		//永久增加油量
    Props_SpeedUp,	//速度提升飞行速度
    Props_MaxSpeed,	//总速度飞行速度
    Props_GoldAdd,	//获得金币增加
    Props_ScoreAdd,	//获得分数增加
    Props_SkillAdd,	//技能持续时间增加

    Props_OilBySpeedUp, //增加速度无损失油量	! P_Add_Dead_Decline_By_Boost

    Props_OilByMaxSpeed,//总速度无损失油量		! P_Add_Dead_Decline_By_Max

    Props_Max
};

/// <summary>
/// Numbering starts at 101 and goes up by one, so Score is 106 and Knocktimes is 107.
/// </summary>
public enum ObjectiveTypes
{
	Fly_distance = 101,
	Fly_distance_time,
	Fly_distance_oil,
	Pickup_item,
	Overtake_times,
	Score,
	Knocktimes,	
};

//相机
public static class CameraDef
{
    /// <summary>
    /// Ordered from -5 to 1; in Unity a camera with lower depth renders first, so the skybox camera
    /// draws beneath everything and OverlayUI on top.
    /// </summary>
    public enum CameraDepth
    {
       Skybox = -5,
       Model = -4,
       Model2 = -3,
       UI_Inner = -2,
       Model_Mid = -1,
       UI = 0,
       OverlayUI = 1
    }

    /// <summary>
    /// Camera object names, one for each depth entry except Model2.
    /// </summary>
    public const string Camera_Skybox = "Camera_Skybox";
    public const string Camera_Model = "Camera_Model";
    public const string Camera_UI_Inner = "Camera_UI_Inner"; //Menu2 of old menu
    public const string Camera_Model_Mid = "Camera_Model_Mid"; //EffectLayer of old system
    public const string Camera_UI = "Camera_UI";             //Effect and Menu1’s sprites
    public const string Camera_OverlayUI = "Camera_OverlayUI";
    
}

/// <summary>
/// State names carry a GameState_ prefix; SceneDef below holds lowercase scene names for the same
/// four states, plus start.
/// </summary>
public static class GameStateDef
{
    public const string Login = "GameState_Login";
    public const string Main = "GameState_Main";
    public const string Kupao = "GameState_Kupao";
    public const string Task = "GameState_Task";
}

//场景名
public static class SceneDef
{
    public const string Start = "start";
    public const string Login = "login";
    public const string Main = "main";
    public const string Kupao = "kupao";
    public const string Task = "task";
    public const float ThreeTrackWidth = 4F;
    public const float FiveTrackWidth = 4F;
}

//窗口定义
public static class WindowDef
{
    /// <summary>
    /// Implicit values run from 0 for Background to 10 for LockPanel; TaskWindow uses Panel2, which
    /// is 3.
    /// </summary>
    public enum LayerType
    {
        Background,
        Menu1,
        Panel1,
        Panel2,
        Panel3,
        Panel4,
        Panel5,
        Full,
        Loading,
        Message1,
        LockPanel
    }

    public const int DepthOffset = 100;
    public const int LayerOffset = -100;
    public const string AnchorCenter = "GUI/AnchorCenter";

    /// <summary>
    /// Window names; Task matches the Bundle string that TaskWindow returns.
    /// </summary>
    public static class WindowType
	{
        public const string Loading = "LoadingWindow";
        public const string Login = "LoginWindow";
        public const string Main = "MainWindow";
        public const string MainFrameTop = "MainFrameTopWindow";
        public const string SignGift = "SignGiftWindow";
        public const string Task = "TaskWindow";
        public const string MessageBox = "MessageBox";
        public const string Tips = "TipsWindow";
        public const string Reward = "RewardWindow";
        public const string Setting = "SettingWindow";
        public const string Exchange = "ExchangeWindow";
        public const string SetName = "SetNameWindow";
        public const string Purchase = "PurchaseWindow";
        public const string Shop = "ShopWindow";
        public const string SwitchW = "SwitchWindow";
        public const string Character = "CharacterWindow";
        public const string Strengthen = "StrengthenWindow";
        public const string LevelResult = "LevelResultWindow";
        public const string KupaoResult = "KupaoResultWindow";
        public const string Map = "MapWindow";
        public const string Teng = "TengWindow";
        public const string KupaoShop = "KupaoShopWindow";
        public const string HUD = "HUDWindow";
        public const string HUDPrepare = "HUDPrepareWindow";
        public const string Born = "BornWindow";
        public const string FragmentExchange = "FragmentExchangeWindow";
        public const string StarReward = "StarRewardWindow";
        public const string GiftBag = "GiftBagWindow";
        public const string Rank = "RankWindow";
        public const string Guide = "GuideWindow";
        public const string Levelup = "LevelupWindow";
        public const string Clothes = "ClothesWindow";
        public const string Wheel = "LuckyWheelWindow";
        public const string Test = "TestWindow";
        public const string GiftBagMain = "GiftBagMainWindow";
        public const string MonthCard = "MonthcardWindow";
        public const string LevelupShow = "LevelupShowWindow";
	}
}


#region Enums

//运行状态
public enum FadeStatus
{
    /// <summary>
    /// Stages listed as fade in, waiting and fade out, plus None.
    /// </summary>
    FadeIn,
    FadeWaiting,
    FadeOut,
    None
}

#endregion


#region Delegates

/// <summary>
/// Callback that takes no arguments.
/// </summary>
public delegate void FunctionPointer();
/// <summary>
/// params lets callers pass any number of arguments; a call with none receives an empty array.
/// </summary>
public delegate void ParameterizedFunctionPointer(params object[] paramiters);

#endregion

public enum DCGender
{
	 DC_UNKNOWN,
	 DC_MALE,
	 DC_FEMALE
}

/// <summary>
/// Sixteen values, 0 to 15; DC_ND91 and DC_Type1 to DC_Type10 are marked reserved.
/// </summary>
public enum DCAccountType
{
	 DC_Anonymous,      //! Anonymous
	 DC_Registered,     //! Registered
	 DC_SianWeibo,      //! Sina Weibo
	 DC_QQ,             //! Mobile QQ
	 DC_TencentWeibo,   //! Tencent Weibo
	 DC_ND91,           //! Reserved for later use (ND91 Service).
	 DC_Type1,          //! Reserved
	 DC_Type2,          //! Reserved
	 DC_Type3,          //! Reserved
	 DC_Type4,           //! Reserved
	 DC_Type5,           //! Reserved
	 DC_Type6,           //! Reserved
	 DC_Type7,           //! Reserved
	 DC_Type8,           //! Reserved
	 DC_Type9,           //! Reserved
	 DC_Type10           //! Reserved
}

/// <summary>
/// Numbering starts at 1, so DC_Daily, which TaskWindow reports for daily quests, is 4.
/// </summary>
public enum DCTaskType
{
	 DC_GuideLine = 1,  //! 新手任务. Sequence task to guide player how to play
	 DC_MainLine,       //! 主线任务. 推动游戏剧情的任务
	 DC_BranchLine,     //! 支线任务. 供玩家选择，丰富游戏剧情
	 DC_Daily,          //! 每日任务. 每天刷新的丰富玩法
	 DC_Activity,       //! 活动任务. 游戏活动需要开启
	 DC_Other           //! 其他任务. 不属于以上五种类型之一的
}

/// <summary>
/// Starts at 1, so DC_AFTER_LOGIN is 2.
/// </summary>
public enum DCReportMode
{
	DC_DEFAULT  = 1, //! Normal mode in sending meta data each session.
	DC_AFTER_LOGIN,  //! Send report after login. It's useful only when DC_AUTO_HANDLE_LOGIN is turned off.	
	 
}

/// <summary>
/// Key strings, each prefixed Player_ and ending in Flag, one for each block of player data.
/// </summary>
public static class DataKeyDef
{
	public const string kPlayerSignDayFlag = "Player_SignDayFlag";
	public const string kPlayerItemDatasFlag = "Player_ItemDatasFlag";
	public const string kPlayerPropStrengthenDatasFlag = "Player_PropStrengthenDatasFlag";
	public const string kPlayerResultDataFlag = "Player_ResultDataFlag";
	public const string kPlayerPlayerDatasFlag = "Player_PlayerDatasFlag";
	public const string kPlayerTaskDataFlag = "Player_TaskDataFlag";
	public const string kPlayerTaskSubDatasFlag = "Player_TaskSubDatasFlag";
	public const string kPlayerDungeonDataFlag = "Player_DungeonDataFlag";
	public const string kPlayerDungeonSubDatasFlag = "Player_DungeonSubDatasFlag";
	public const string kPlayerMainDataFlag = "Player_MainDataFlag";
	public const string kPlayerPurchaseDataFlag = "Player_PurchaseDataFlag";
	public const string kPlayerShopDataFlag = "Player_ShopDataFlag";
	public const string kPlayerRankDataFlag = "Player_RankDataFlag";
	public const string kPlayerGiftBagDataFlag = "Player_GiftBagDataFlag";
	public const string kPlayerGuideDataFlag = "Player_GuideDataFlag";
	public const string kPlayerClothesDataFlag = "Player_ClothesDataFlag";
	public const string kPlayerWheelDataFlag = "Player_WheelDataFlag";
	public const string kPlayerDungeonRewardDataFlag = "Player_DungeonRewardDataFlag";
	public const string kPlayerExchangeDataFlag = "Player_ExchangeDataFlag";
	public const string kPlayerExchangeCodeListDataFlag = "Player_ExchangeCodeListDataFlag";
}

public interface IHttpDispatchFactory
{
	/// <summary>
	/// Produces an HttpDispatch for the given HttpSession.
	/// </summary>
	HttpDispatch Create(HttpSession session);
}
