/*
 * Sends request packets over HTTP and routes each reply through a dispatcher built at
 * construction. Packets go out directly through Send(packet) or are queued by SendReady and
 * released one per Send() call; each send records the packet so Resend can repeat it. The URL is
 * the base address plus the packet's action and require string. A reply is parsed as JSON, turned
 * into a packet by the dispatcher and acknowledged, while a transport error reaches OnDisconnect
 * and any exception while handling the reply reaches OnDataError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeTitans.JSon;
using UnityEngine;

public class HttpSession : Singleton<HttpSession>
{
    private HttpDispatch dispatcher_;    // 消息分发器
    private Queue<HttpPacketBase> ready_packets_ = new Queue<HttpPacketBase>();
    private HttpPacketBase last_packet_;
	private string url_ = string.Empty;

    public HttpSession()
    {
	    url_ = "http://203.0.113.10:8089/bl/";
        dispatcher_ = new HttpDispatchFactory<GameDispatch>().Create(this);
    }

    private void HttpCallback(WWW www, HttpPacketBase sent)
    {
        try
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                Logger.Error("Error HTTP : {0}", www.error);
                dispatcher_.OnDisconnect();
                return;
            }

            Logger.Debug(www.text);

            IJSonObject jobj = new JSonReader().ReadAsJSonObject(www.text);

            Logger.Debug("sent.GetAction() - {0}", sent.GetAction());
            // The reply is typed by the action of the request it answers, not by its own content.
            HttpPacketBase packet = dispatcher_.CreatePacket(sent.GetAction(), jobj);

            // A null packet from the dispatcher is dropped without acknowledgement or an error
            // callback.
            if (packet != null)
            {
                dispatcher_.AckPacket(packet);
            }
        }
        catch (Exception ee)
        {
            Logger.Debug("error message:{0}\nStackTrace:{1}", ee.Message, ee.StackTrace);

            dispatcher_.OnDataError();
            return;
        }

    }

    /// <summary>
    /// 发送新消息
    /// </summary>
    public bool Send()
    {
        if (ready_packets_.Count <= 0)
        {
            return false;
        }

        // Queued packets leave in the order SendReady added them.
        last_packet_ = ready_packets_.Dequeue();
        HttpPacketBase sent = last_packet_;
        // The callback captures the local sent, not the field, so a later send that replaces
        // last_packet_ before this reply arrives does not change which request the reply is
        // matched to.
        HttpLoader.Create(Url() + last_packet_.GetAction() + last_packet_.GetRequire(), www => HttpCallback(www, sent));       

        return true;
    }

    public void Send(HttpPacketBase packet)
    {
        last_packet_ = packet;
        HttpLoader.Create(Url() + last_packet_.GetAction() + last_packet_.GetRequire(), www => HttpCallback(www, packet));       
    }

    public void Resend()
    {
        HttpPacketBase sent = last_packet_;
        HttpLoader.Create(Url() + last_packet_.GetAction() + last_packet_.GetRequire(), www => HttpCallback(www, sent));
    }

    /// <summary>
    /// The constants row server_url, read once config is loaded, replaces the fixed address.
    /// </summary>
    private string Url()
    {
        ConfigConstantData server_url = ConfigConstantDataMgr.Get("server_url");
        return server_url != null ? server_url.value : url_;
    }

    public void SendReady(HttpPacketBase packet)
    {
        ready_packets_.Enqueue(packet);
    }

    public void Update()
    {
        if (dispatcher_ != null)
        {
            dispatcher_.Update();
        }
    }
}
