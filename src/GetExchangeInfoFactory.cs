/*
 * Defines the exchange-info reply packet and the factory that builds it from JSON. The factory
 * copies times, counts and descriptions and appends each string of the code_list array in order.
 * The packet and the factory share one action string, which links them to the request with that
 * action.
 */
using System.Collections.Generic;
using CodeTitans.JSon;

public class GetExchangeInfoAck : HttpPacketBase
{
	public int begin_time;

	public int end_time;

	public int rest_num;

	public int cost_num;

	public int times;

	public string desc;

	public string prize_desc;

	public List<string> code_list;

	public GetExchangeInfoAck()
	{
		action_ = "get_exchange_info?";
		// Starts empty so the factory can append to it, and a reply with no codes still gives an
		// empty list.
		code_list = new List<string>();
	}
}
public class GetExchangeInfoFactory : HttpPacketFactory
{
	public override HttpPacketBase Create(IJSonObject json)
	{
		GetExchangeInfoAck getExchangeInfoAck = new GetExchangeInfoAck();
		getExchangeInfoAck.begin_time = json["begin_time"].Int32Value;
		getExchangeInfoAck.end_time = json["end_time"].Int32Value;
		getExchangeInfoAck.rest_num = json["rest_num"].Int32Value;
		getExchangeInfoAck.cost_num = json["cost_num"].Int32Value;
		getExchangeInfoAck.times = json["times"].Int32Value;
		getExchangeInfoAck.desc = json["desc"].StringValue;
		getExchangeInfoAck.prize_desc = json["prize_desc"].StringValue;
		IJSonObject iJSonObject = json["code_list"];
		for (int i = 0; i < iJSonObject.Count; i++)
		{
			getExchangeInfoAck.code_list.Add(iJSonObject[i].StringValue);
		}
		return getExchangeInfoAck;
	}

	public override string GetPacketAction()
	{
		return "get_exchange_info?";
	}
}
