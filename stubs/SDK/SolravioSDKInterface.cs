// Stand-in for the Solravio platform SDK's C# interface (the phone SDK is not available): a local
// sign-in, and payments that are never made. Answers go back the way the phone's native side sends
// them, as messages to the game's objects by name.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class SolravioSDKInterface
{
    // Solravio and Lee are one object, so LEESDKCallBack's answers reach PluginRequest's callbacks.
    public static readonly SolravioSDKInterface Instance = new LeeSDKInterface();

    // Set only by a test's own call: Pay then answers paid. Nothing in the game sets it.
    public static bool TestPaid;

    // The objects the native side sends to: LEESDKCallBack's, and the one holding PluginResponse.
    private const string CallbackObjectName = "(leesdk_callback)";
    private const string ResponseObjectName = "PluginResponse";

    public Action<SolravioLoginResult> OnLoginSuc;
    public Action OnLogout;
    public Action<SolravioPayResult> OnPaySuc;

    public void Init()
    {
    }

    public bool IsSuportLogin()
    {
        return true;
    }

    public bool IsSupportLogout()
    {
        return true;
    }

    // No account server: the player is signed in on this machine.
    public void Login()
    {
        Native(CallbackObjectName, "OnLoginSuc", JsonSerializer.Serialize(new Dictionary<string, object>
        {
            { "isSuc", true },
            { "isSwitchAccount", false },
        }));
    }

    public void Logout()
    {
        Native(CallbackObjectName, "OnLogout", null);
    }

    public int GetChannelId()
    {
        return 0;
    }

    public void Pay(SolravioPayparams pay)
    {
        if (TestPaid)
        {
            Native(CallbackObjectName, "OnPaySuc", JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "productID", pay.productId },
                { "orderID", pay.orderID },
            }));
            return;
        }
        Native(ResponseObjectName, "PurchaseFail", "not paid: " + pay.productId);
    }

    public void SDKExit()
    {
        Application.Quit();
    }

    public void OnGamePause()
    {
    }

    private static void Native(string objectName, string method, string message)
    {
        GameObject.Find(objectName).SendMessage(method, message);
    }
}

public class SolravioPayparams
{
    public string productId;
    public string productName;
    public string productDesc;
    public int payMode;
    public int price;
    public string orderID;
    public string egameCode;
    public string meegoCode;
    public string unicomCode;
    public string mmCode;
}

public class SolravioLoginResult
{
    public bool isSuc;
    public bool isSwitchAccount;
}

public class SolravioPayResult
{
    public string productID;
}
