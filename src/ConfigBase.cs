using System;

/// <summary>
/// Base of every config row; ConfigControl loads each non-abstract subclass from its own table.
/// </summary>
[Serializable]
public abstract class ConfigBase
{
}
