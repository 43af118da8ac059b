/// <summary>
/// Handles the parsed reply to the "exchange?" action. It closes the busy window, then picks a
/// config tip by status_code. Status 0 shows a tip formatted with the returned code and passes that
/// code to SettingWindow.SetExchangeNumber. Statuses 1, 2 and 3 each show their own fixed tip, and
/// any other status shows nothing. It returns true in every case.
/// </summary>
public class SendExchangeHandle : HttpHandleBase
{
    public SendExchangeHandle() {}

    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();
        SendExchangeAck ack = packet as SendExchangeAck;
        ConfigTipsData tip;

        switch (ack.status_code)
        {
            case 0:
                {
                    tip = ConfigTipsDataMgr.Get(10023);
                    MessageBox.Open(tip.caption, string.Format(tip.content, ack.code), MessageBox.Mode.Ok);
                    SingletonWindow<SettingWindow>.Instance.SetExchangeNumber(ack.code);
                }
                break;
            case 1:
                {
                    tip = ConfigTipsDataMgr.Get(10022);
                    MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
                }
                break;
            case 2:
                {
                    tip = ConfigTipsDataMgr.Get(10024);
                    MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
                }
                break;
            case 3:
                {
                    tip = ConfigTipsDataMgr.Get(10025);
                    MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
                }
                break;
        }

        return true;
    }

    public override string GetAction()
    {
        return "exchange?";
    }
}
