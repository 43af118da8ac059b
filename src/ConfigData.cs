using System;
using System.Collections.Generic;

/// <summary>
/// All loaded config tables, each keyed by its exact row type.
/// </summary>
[Serializable]
public class ConfigData
{
    public Dictionary<Type, ConfigBase[]> tables = new Dictionary<Type, ConfigBase[]>();
}
