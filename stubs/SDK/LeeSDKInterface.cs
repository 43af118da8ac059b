// Stand-in for the Lee SDK's C# interface and results (the phone SDK is not available). It is the
// Solravio interface itself: one Instance, one set of callbacks.
public class LeeSDKInterface : SolravioSDKInterface
{
}

public class LeeLoginResult : SolravioLoginResult
{
    public string userID;
    public string sdkUserID;
    public string username;
    public string sdkUsername;
    public string token;
}

public class LeePayResult : SolravioPayResult
{
    public string productName;
    public string orderID;
    public string extension;
}
