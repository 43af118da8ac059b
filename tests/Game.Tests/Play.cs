using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Drives the game as the host does: launch, frames, clicks by path, what the screen shows.
public static class Play
{
    // Guide progress of a player who has finished the newbie guide: the last step's next id.
    public static int GuideDone
    {
        get
        {
            string file = Path.Combine(AppContext.BaseDirectory, "assets", "config", "ConfigGuideData.json");
            return JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray()
                .Max(row => row.GetProperty("next_id").GetInt32());
        }
    }

    public static void Launch()
    {
        GameHost.Boot();
    }

    // A returning player: the saved guide progress is set before the launch.
    public static void LaunchReturning(int guideId = -1)
    {
        Engine.Reset();
        PlayerPrefs.SetString("Player_GuideDataFlag", "{\"m_guide_id\":" + (guideId < 0 ? GuideDone : guideId) + "}");
        PlayerPrefs.Save();
        GameHost.Boot();
        Wait(2);
    }

    public static void Wait(float seconds)
    {
        Engine.Run(seconds);
    }

    // Frames until the condition holds, for what arrives from outside (a server's reply) in real time.
    public static void Until(Func<bool> condition, double wallSeconds = 10)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(wallSeconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
        }
    }

    public static void Do(string command)
    {
        var output = new StringWriter();
        GameHost.Execute(command, output);
        Assert.Equal("", output.ToString());
        NoErrors();
    }

    public static void Click(string path)
    {
        Do("click " + path);
    }

    public static string Show(string path = "")
    {
        var output = new StringWriter();
        GameHost.Show(path, output);
        return output.ToString();
    }

    public static void NoErrors()
    {
        Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
    }
}
