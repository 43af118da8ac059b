/*
 * Receives SDK callbacks as Unity messages on one persistent GameObject named "(leesdk_callback)"
 * and forwards them to the delegates on LeeSDKInterface.Instance. InitCallback finds or creates
 * that object and caches its component in a static field under a lock. Login and pay payloads are
 * JSON strings. They are parsed with MiniJSON into LeeLoginResult or LeePayResult before being
 * forwarded. A payload that parses to null is logged and dropped, and a delegate left null is
 * skipped without error.
 */
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

public class LEESDKCallBack : MonoBehaviour {
	private static LEESDKCallBack _instance;

	/// <summary>
	/// Returns the cached component when present; otherwise it reuses an existing object with the
	/// same name, or creates one and marks it DontDestroyOnLoad so it survives scene loads.
	/// </summary>
	public static LEESDKCallBack InitCallback() {
		Debug.LogError ("Callback->InitCallback");
		lock(_lock) { 
			if (_instance == null) {
				GameObject callbackObj = GameObject.Find ("(leesdk_callback)");
				if (callbackObj == null) {
					callbackObj = new GameObject ("(leesdk_callback)");
					_instance = callbackObj.AddComponent<LEESDKCallBack>();
					GameObject.DontDestroyOnLoad (callbackObj);
				}else {
					// If the found object has no LeeSDKCallBack component, GetComponent gives
					// null, so _instance stays null and the next call searches again.
					_instance = callbackObj.GetComponent <LEESDKCallBack> ();
				}
			}
			return _instance; 
		}
	}

	public void OnInitSuc() {
		Debug.LogError("Callback->OnInitSuc");
	}

	public void OnLoginSuc(string jsonData) {
		Debug.LogError ("Callback->OnLoginSuc");
		LeeLoginResult result = parseLoginResult (jsonData);

		if (result == null) {
			Debug.LogError ("The data parse error.");
			return;
		}
		if (LeeSDKInterface.Instance.OnLoginSuc != null) {
			LeeSDKInterface.Instance.OnLoginSuc (result);
		}
	}

	/// <summary>
	/// An account switch is reported through the same OnLogout delegate as an explicit logout.
	/// </summary>
	public void OnSwitchLogin() {
		Debug.LogError ("Callback->OnSwitchLogin");
		if (LeeSDKInterface.Instance.OnLogout != null) {
			LeeSDKInterface.Instance.OnLogout ();
		}
	}
		
	public void OnLogout() {
		Debug.LogError ("Callback->OnLogout");
		if (LeeSDKInterface.Instance.OnLogout != null) {
			LeeSDKInterface.Instance.OnLogout ();
		}
	}

	public void OnPaySuc(string jsonData){
		LeePayResult result = parsePayResult (jsonData);
		if (result == null) {
			Debug.LogError ("The data parse error." + jsonData);
			return;
		}
		
		// Only used to show in the log below whether a pay handler was registered.
		bool called = LeeSDKInterface.Instance.OnPaySuc != null;
		if (LeeSDKInterface.Instance.OnPaySuc != null) {
			LeeSDKInterface.Instance.OnPaySuc (result);
		}
		Debug.LogError ("pay suc called! data: " + result.productID + called);
	}

	/// <summary>
	/// Returns null only when Deserialize yields null. Keys absent from the object leave the
	/// matching field at its default, and values are stringified, so a numeric productID of 1001
	/// becomes "1001".
	/// </summary>
	private LeePayResult parsePayResult(string str){
		object obj = MiniJSON.Json.Deserialize(str);

		if (obj != null) {
			Dictionary<string, object > data = obj as Dictionary<string, object>;
			LeePayResult result = new LeePayResult();
			
			if (data.ContainsKey ("productID")) {
				result.productID = data ["productID"].ToString ();
			}
			if (data.ContainsKey ("productName")) {
				result.productName = data ["productName"].ToString ();
			}
			if (data.ContainsKey ("orderID")) {
				result.orderID = data ["orderID"].ToString ();
			}
			if (data.ContainsKey ("extension")) {
				result.extension = data ["extension"].ToString ();
			}
			return result;
		} 
		return null;
	}


	/// <summary>
	/// The flags go through bool.Parse on the value's string form, which accepts "True" or "false"
	/// in any case; any other text throws FormatException out of OnLoginSuc.
	/// </summary>
	private LeeLoginResult parseLoginResult(string str){
		object obj = Json.Deserialize (str);
		if (obj != null) {
			Dictionary<string, object > data = obj as Dictionary<string, object>;
			LeeLoginResult result = new LeeLoginResult();
			
			if (data.ContainsKey("isSuc")) {
				result.isSuc = bool.Parse(data ["isSuc"].ToString());
			}
			if (data.ContainsKey ("isSwitchAccount")) {
				result.isSwitchAccount =bool.Parse (data ["isSwitchAccount"].ToString ());
			}
			if (data.ContainsKey ("userID")) {
				result.userID = data ["userID"].ToString ();
			}
			if (data.ContainsKey ("sdkUserID")) {
				result.sdkUserID = data ["sdkUserID"].ToString ();
			}
			if (data.ContainsKey ("username")) {
				result.username = data ["username"].ToString ();
			}
			if (data.ContainsKey ("sdkUsername")) {
				result.sdkUsername = data ["sdkUsername"].ToString ();
			}
			if (data.ContainsKey ("token")) {
				result.token = data ["token"].ToString ();
			}
			return result;
		} 
		return null;
	}
	
	/// <summary>
	/// Static initializers run before the first static member is used, so the lock object exists
	/// before InitCallback's first call.
	/// </summary>
	private static object _lock = new object();
}
