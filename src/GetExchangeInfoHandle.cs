/// <summary>
/// Applies an exchange-info reply. It closes the busy indicator, stores the code list and each
/// field in GameData's exchange data, and reopens the exchange view only when the settings window
/// is already open. The packet is cast to GetExchangeInfoAck and used directly, so it must be of
/// that type.
/// </summary>
public class GetExchangeInfoHandle : HttpHandleBase
{
	public override bool Excute(HttpPacketBase packet)
	{
		BusyWindow.Instance.Close();
		GetExchangeInfoAck getExchangeInfoAck = packet as GetExchangeInfoAck;
		GameData.SetExchangeCodeList(getExchangeInfoAck.code_list);
		GameData.exchangeData.begin_time = getExchangeInfoAck.begin_time;
		GameData.exchangeData.end_time = getExchangeInfoAck.end_time;
		GameData.exchangeData.rest_num = getExchangeInfoAck.rest_num;
		GameData.exchangeData.cost_num = getExchangeInfoAck.cost_num;
		GameData.exchangeData.times = getExchangeInfoAck.times;
		GameData.exchangeData.desc = getExchangeInfoAck.desc;
		GameData.exchangeData.prize_desc = getExchangeInfoAck.prize_desc;
		if (SingletonWindow<SettingWindow>.Instance.IsOpened)
		{
			SingletonWindow<SettingWindow>.Instance.OpenExchange();
		}
		return true;
	}

	public override string GetAction()
	{
		return "get_exchange_info?";
	}
}
