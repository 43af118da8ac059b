/*
 * Static build and platform constants. GetVersion joins Major, Minor and Revision as
 * "Major.Minor.Revision", which gives 0.9.0 with these values.
 */
using UnityEngine;

public static class GameDef
{
    public const int Major = 0;
    public const int Minor = 9;
    public const int Revision = 0;

    public const int BuildNumber = 0;

    public const int PlatformId = 6;

    public const string DataEyeAppId = "DATAEYE_APP_ID";

    public const float DelayTime = 1.6f;

    public const string Props_pickup_effect1 = "ui_coruscatetrail_001";
    public const string Props_pickup_effect2 = "ui_coruscatetrail_002";
    public const string Props_pickup_effect3 = "ui_coruscatetrail_003";

    public static long ChannelId;

	/// <summary>
	/// Unlike the constants above, isRelease is a writable static, and InitPlatform sets it to true
	/// again.
	/// </summary>
	public static bool isRelease = true;


    public static string GetVersion()
    {
        return string.Format("{0}.{1}.{2}", Major, Minor, Revision);
    }

    public static void InitPlatform()
    {
        isRelease = true;

    }
}
