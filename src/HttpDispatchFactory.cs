/*
 * Creates a new T dispatcher via its parameterless constructor and binds it to the given session.
 */
using UnityEngine;

public class HttpDispatchFactory<T> : IHttpDispatchFactory where T : HttpDispatch, new()
{

    /// <summary>
    /// 创建HTTP消息分发器
    /// </summary>
    public virtual HttpDispatch Create(HttpSession session)
    {
        HttpDispatch dispatch = new T();
        dispatch.SetSession(session);
        return dispatch;
    }
}
