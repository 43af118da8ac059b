using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
    [Fact]
    public void Explore()
    {
        Fresh.Run(() =>
        {
            Engine.Reset();
            PlayerPrefs.SetString("Player_DungeonSubDatasFlag", "[{\"dung_id\":1001001,\"dung_st1\":1,\"dung_st2\":0,\"dung_st3\":0}]");
            PlayerPrefs.Save();
            Play.LaunchReturning();
            var log = new StringWriter();
            SingletonWindow<KupaoShopWindow>.Instance.Open();
            Play.Wait(1);
            log.WriteLine(Play.Show("GUI/AnchorCenter"));
            GameHost.Execute("click GUI/AnchorCenter/KupaoShopWindow/AnchorBR/btn_start", log);
            Play.Wait(4);
            log.WriteLine("---- after start 4s");
            log.WriteLine(Play.Show());
            Play.Wait(6);
            log.WriteLine("---- after 10s");
            log.WriteLine(Play.Show());
            Play.Wait(10);
            log.WriteLine("---- after 20s");
            log.WriteLine(Play.Show("GUI"));
            foreach (var e in Engine.Exceptions) log.WriteLine(e.ToString());
            File.WriteAllText("/tmp/w12/explore.txt", log.ToString());
        });
    }
}
