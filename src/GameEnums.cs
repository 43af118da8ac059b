/// <summary>
/// Ids the code names by enum: item base ids, purchase ids, reward window types and text ids.
/// They must match the config tables.
/// </summary>
public enum eSpecialItemId
{
    DIAMOND = 1,
    INFINITE_TILI = 11,
    DOUBLE_GOLD = 12,
}

public enum eSpecialPurchaseId
{
    TILI_INFINITE = 40060303,
    WEAPON_SP = 40060305,
    BUY_PLAYER_POSEIDON_BAG = 40060306,
    BUY_PLAYER_GODDESS_BAG = 40060307,
    HELP_LOW_POWER = 40060701,
    TILI_INFINITE_SP = 40060801,
    GOLD_VIP = 40060901,
}

/// <summary>
/// Purchase price types: 2 is paid in diamonds.
/// </summary>
public enum eCostItemId
{
    CURRENCY = 2,
}

public enum eRewardType
{
    PurchaseBag = 3,
}

public enum eItemType
{
    PLAERR = 1,
}

public enum ItemBaseId
{
    BuyAdPower = 12,
}

public enum MultilingualIdType
{
    moneyunit = 38,
    Buy = 59,
    NoneSale = 60,
}

public enum PlayerOrPetType
{
    Player = 1,
}

public enum PlayerOrPet_Flag
{
    Have = 1,
}

/// <summary>
/// The normal mode is the endless run.
/// </summary>
public static class KupaoType
{
    public const IKupaoMode.Types NormalMode = IKupaoMode.Types.Infinite;
}
