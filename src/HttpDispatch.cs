using System.Collections.Generic;
using CodeTitans.JSon;

/// <summary>
/// Turns each reply into a packet by the action it answers, queues it, and runs the matching
/// handler from Update, which HttpSession.Update drives every frame.
/// </summary>
public class HttpDispatch
{
    private Dictionary<string, HttpPacketFactory> factorys_ = new Dictionary<string, HttpPacketFactory>();
    private Dictionary<string, HttpHandleBase> handles_ = new Dictionary<string, HttpHandleBase>();
    private NetQueue<HttpPacketBase> ack_packets_ = new NetQueue<HttpPacketBase>(8);

    // Nothing here sends, so the session is not kept.
    public void SetSession(HttpSession session)
    {
    }

    protected void Register(HttpPacketFactory factory, HttpHandleBase handle)
    {
        factorys_[factory.GetPacketAction()] = factory;
        handles_[handle.GetAction()] = handle;
    }

    public HttpPacketBase CreatePacket(string action, IJSonObject json)
    {
        HttpPacketFactory factory;
        if (!factorys_.TryGetValue(action, out factory))
        {
            Logger.Error("no packet factory for action {0}", action);
            return null;
        }

        HttpPacketBase packet = factory.Create(json);
        // The factories read only their own fields; the common result code is filled here.
        if (json.Contains("error_code"))
        {
            packet.error_code = json["error_code"].Int32Value;
        }
        return packet;
    }

    public void AckPacket(HttpPacketBase packet)
    {
        ack_packets_.Enqueue(packet);
    }

    public void Update()
    {
        HttpPacketBase packet;
        while (ack_packets_.Dequeue(out packet))
        {
            HttpHandleBase handle;
            if (handles_.TryGetValue(packet.GetAction(), out handle))
            {
                handle.Excute(packet);
            }
            else
            {
                Logger.Error("no handle for action {0}", packet.GetAction());
            }
        }
    }

    /// <summary>
    /// No handler runs for a failed request, so the busy indicator that the send opened is closed here.
    /// </summary>
    public void OnDisconnect()
    {
        BusyWindow.Instance.Close();
    }

    public void OnDataError()
    {
        BusyWindow.Instance.Close();
    }
}
