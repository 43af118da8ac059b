using CodeTitans.JSon;

/// <summary>
/// Pairs an action name with the code that turns a JSON reply into a packet.
/// </summary>
public abstract class HttpPacketFactory
{
    /// <summary>
    /// 获取包对应的操作类型
    /// </summary>
    public abstract string GetPacketAction();
    /// <summary>
    /// 创建数据包
    /// </summary>
    public abstract HttpPacketBase Create(IJSonObject json);
}
