/// <summary>
/// One handler per action; GetAction names the action whose received packets it processes.
/// </summary>
public abstract class HttpHandleBase
{
    /// <summary>
    /// 收包时业务逻辑处理
    /// </summary>
    public abstract bool Excute(HttpPacketBase packet);
    /// <summary>
    /// 获取处理ACTION
    /// </summary>
    public abstract string GetAction();
}
