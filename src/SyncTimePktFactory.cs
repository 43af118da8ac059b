/*
 * Builds a SyncTimePktAck for "currentTime" by reading the reply's required "time" field as a
 * 32-bit int.
 */
using CodeTitans.JSon;

public class SyncTimePktFactory : HttpPacketFactory
{
    public SyncTimePktFactory() {}

    public override HttpPacketBase Create(IJSonObject json)
    {
        SyncTimePktAck packet = new SyncTimePktAck();                
        packet.timestamp = json["time"].Int32Value;

        return packet;
    }

    public override string GetPacketAction()
    {
        return "currentTime";
    }
}
