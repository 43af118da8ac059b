/*
 * Reply packet for the exchange request, with a status and a returned code.
 */
using UnityEngine;

public class SendExchangeAck : HttpPacketBase
{
	public int status_code;
	public string code;

	public SendExchangeAck() : base()
	{
		base.action_ = "exchange?";
	}
}
