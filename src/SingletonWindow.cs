/// <summary>
/// A window with one instance per type, made on first use and replaced after a release.
/// </summary>
public abstract class SingletonWindow<T> : WindowBase where T : class, new()
{
    public static T ms_instance;

    public static T Instance
    {
        get
        {
            if (ms_instance == null)
            {
                ms_instance = new T();
            }
            return ms_instance;
        }
    }

    protected SingletonWindow(WindowDef.LayerType layer)
        : base(layer)
    {
        ms_instance = this as T;
    }

    protected override void ClearInstance()
    {
        if (ms_instance == this as T)
        {
            ms_instance = null;
        }
    }
}
