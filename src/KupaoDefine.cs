/// <summary>
/// Item ids of the two currencies.
/// </summary>
public class KupaoDefine
{
    public const int ITEM_ID_GOLD = 2;
    public const int ITEM_ID_DIAMOND = 1;
}
