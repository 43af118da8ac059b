using UnityEngine;
/// <summary>
/// 常量表
/// </summary>
public class ConfigConstantData:ConfigBase
{
    //字段定义
    public string key;
    /// <summary>
    /// Held as a string whatever the constant represents.
    /// </summary>
    public string value;
}
