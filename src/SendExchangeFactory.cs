/*
 * Builds a SendExchangeAck from the JSON reply to the "exchange?" action. status_code must be
 * present, and code is read only when the reply contains it.
 */
using System;
using CodeTitans.JSon;

public class SendExchangeFactory : HttpPacketFactory
{
    public SendExchangeFactory() {}

    public override HttpPacketBase Create(IJSonObject json)
    {
        SendExchangeAck packet = new SendExchangeAck();

        packet.status_code = json["status_code"].Int32Value;
        if (json.Contains("code"))
        {
            packet.code = json["code"].StringValue;
        }

        return packet;
    }

    public override string GetPacketAction()
    {
        return "exchange?";
    }
}
