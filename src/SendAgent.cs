/*
 * Builds request packets for the game's HTTP server and hands each one to the shared HttpSession
 * singleton, opening the busy window first so the UI shows a pending call. Most requests identify
 * the player by the device's unique identifier.
 */
using CodeTitans.JSon;
using DG.Tweening;
using UnityEngine;

public class SendAgent
{	
	// 同步时间请求
	static public void SendSyncTimeReq()
	{
		BusyWindow.Instance.Open();
		var pkt = new SyncTimePktReq();
		Singleton<HttpSession>.Instance.Send(pkt);
	}

	// 排行榜请求
	static public void SendGetRankReq()
	{
		BusyWindow.Instance.Open();
		var pkt = new GetRankInfoPktReq();
		pkt.id = SystemInfo.deviceUniqueIdentifier;
		Singleton<HttpSession>.Instance.Send(pkt);
	}

	static public void SendModifyNameReq(string name)
	{
		BusyWindow.Instance.Open();
		var pkt = new SendScorePktReq();
		pkt.id = SystemInfo.deviceUniqueIdentifier;
		pkt.name = name;
		// A name change is sent as a score submission, carrying the stored LastKuapoHighScore
		// together with the new name.
		pkt.score = GameData.resultData.LastKuapoHighScore;
		pkt.image_id = GameData.globalData.curPlayerId % 10;
		Singleton<HttpSession>.Instance.Send(pkt);
	}

	// 发送提交分数
	static public void SendScoreReq(int score)
	{
		BusyWindow.Instance.Open();
		var pkt = new SendScorePktReq();
		pkt.id = SystemInfo.deviceUniqueIdentifier;
		pkt.name = GameData.globalData.name;
		pkt.score = score;
		// image_id takes curPlayerId modulo 10, so a non-negative id such as 23 becomes 3.
		pkt.image_id = GameData.globalData.curPlayerId % 10;
		Singleton<HttpSession>.Instance.Send(pkt);
	}

	// 获取提交分数可兑换的信息
	static public void SendGetExchangeInfoReq()
	{
		BusyWindow.Instance.Open();
		GetExchangeInfoReq pkt = new GetExchangeInfoReq();
		pkt.id = SystemInfo.deviceUniqueIdentifier;
		Singleton<HttpSession>.Instance.Send(pkt);
	}

	// 发送兑换
	static public void SendExchangeReq()
	{
		BusyWindow.Instance.Open();
		SendExchangeReq pkt = new SendExchangeReq();
		pkt.id = SystemInfo.deviceUniqueIdentifier;
		Singleton<HttpSession>.Instance.Send(pkt);
	}
}
