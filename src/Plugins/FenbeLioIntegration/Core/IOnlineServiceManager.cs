namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Holds the platform's services, one of each type.
    /// </summary>
    public interface IOnlineServiceManager
    {
        T GetService<T>() where T : OnlineService;
    }
}
