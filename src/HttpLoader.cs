/*
 * Performs one HTTP GET per Create call on a new GameObject whose coroutine waits for the WWW,
 * passes it to the callback, then disposes it.
 */
using System;
using System.Collections;
using UnityEngine;
public class HttpLoader : MonoBehaviour
{
    public static void Create(string url, Action<WWW> callback)
    {
        HttpLoader instance = new GameObject("HttpLoader").AddComponent<HttpLoader>();
        instance.StartCoroutine(instance.StartHttp(url, callback));
    }

    public IEnumerator StartHttp(string url, Action<WWW> callback)
    {
        Logger.Debug("send url {0}", url);//调试下Url发出差异
        url = new System.Uri(url).AbsoluteUri;//防止有非法字符
        WWW www = new WWW(url);
        yield return www;
        if (callback != null)
        {
            callback(www);
        }
        // The WWW is disposed once the callback returns, so callbacks must not keep it.
        www.Dispose();
        www = null;
        Destroy(this.gameObject);
    }
}
