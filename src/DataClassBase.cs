namespace DataClassBase
{
    /// <summary>
    /// A player record that DataMgr stores under Key().
    /// </summary>
    public abstract class Data
    {
        public abstract string Key();
    }
}
