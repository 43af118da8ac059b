public static class ConfigCurrencyDataMgr
{
    /// <summary>
    /// Currency item ids.
    /// </summary>
    public enum CURRENCY_DATA
    {
        DIAMOND = 1,
    }
}
