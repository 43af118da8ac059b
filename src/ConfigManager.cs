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
        ConfigBase[] rows;
        if (!m_data.tables.TryGetValue(typeof(T), out rows))
        {
            return null;
        }
        return (T[])rows.Clone();
    }
}
