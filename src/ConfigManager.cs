using System.Collections.Generic;

/// <summary>
/// Holds the config tables that ConfigControl loaded.
/// </summary>
public class ConfigManager : Singleton<ConfigManager>
{
    private ConfigData m_data = new ConfigData();

    public void Init(ConfigData data)
    {
        m_data = data;
    }

    /// <summary>
    /// The rows of exactly type T in file order (a subclass has its own table), or null when that
    /// table was not loaded.
    /// </summary>
    public T[] GetAllConfig<T>() where T : ConfigBase
    {
        List<ConfigBase> rows;
        if (!m_data.tables.TryGetValue(typeof(T), out rows))
        {
            return null;
        }

        T[] result = new T[rows.Count];
        for (int i = 0; i < rows.Count; i++)
        {
            result[i] = (T)rows[i];
        }
        return result;
    }
}
