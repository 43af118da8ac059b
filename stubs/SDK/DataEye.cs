// Stand-in for the DataEye analytics SDK (DC* classes; the real SDK is not available): every call
// records nothing and sends nothing.
using System;

public class DCAgent
{
    private static readonly DCAgent s_instance = new DCAgent();

    public static DCAgent getInstance()
    {
        return s_instance;
    }

    public void initWithAppIdAndChannelId(string appId, string channelId)
    {
    }
}

public class DCAccount
{
    public static void login(string accountId)
    {
    }
}

public class DCLevels
{
    public static void begin(string levelId)
    {
    }

    public static void complete(string levelId)
    {
    }

    public static void fail(string levelId, string reason)
    {
    }
}

public class DCTask
{
    // The task type enum (DCTaskType) is the game's own, so it arrives as an Enum.
    public static void begin(string taskId, Enum type)
    {
    }

    public static void complete(string taskId)
    {
    }

    public static void fail(string taskId, string reason)
    {
    }
}

public class DCItem
{
    public static void buy(string itemId, string itemType, int itemCnt, int vituralCurrency, string currencyType, string consumePoint)
    {
    }

    public static void get(string itemId, string itemType, int itemCnt, string reason)
    {
    }

    public static void consume(string itemId, string itemType, int itemCnt, string reason)
    {
    }
}

public class DCVirtualCurrency
{
    public static void paymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
    }
}

public class DCCoin
{
    public static void setCoinNum(long coinNum, string coinType)
    {
    }

    public static void gain(string reason, string coinType, long gain, long left)
    {
    }

    public static void lost(string reason, string coinType, long lost, long left)
    {
    }
}

public class DCEvent
{
    public static void onEvent(string eventId)
    {
    }

    public static void onEvent(string eventId, string label)
    {
    }
}
