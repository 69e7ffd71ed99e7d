using MelriLor.Core;

/// <summary>
/// A component of which one instance serves the whole app: the one in the scene, or a new one when there is none.
/// Unlike Singleton, a new one belongs to the scene it is made in.
/// </summary>
public class SingletonInstance<T> : Singleton<T> where T : SingletonInstance<T>
{
    public static new T Instance
    {
        get { return GetOrCreateInstance(false); }
    }
}
