using CodeTitans.JSon;

public abstract class HttpPacketBase
{
    /// <summary>
    /// 操作类型
    /// </summary>
    protected string action_;
    /// <summary>
    /// 错误码、操作结果码
    /// </summary>
    public int error_code;
    /// <summary>
    /// 错误描述
    /// </summary>
    public string error_desc_;
    /// <summary>
    /// 服务器时间
    /// </summary>
    public long server_time;

    /// <summary>
    /// 获取操作类型
    /// </summary>
    /// <returns></returns>
    public string GetAction()
    {
        return action_;
    }
    /// <summary>
    /// 获取服务器消息
    /// </summary>
    public virtual string GetRequire()
    {
        return string.Empty;
    }
}
