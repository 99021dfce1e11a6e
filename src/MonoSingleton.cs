using UnityEngine;

/// <summary>
/// Base of a behaviour the game holds once. Instance is the copy in the scene, or a new object
/// with one when there is none.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                T[] found = FindObjectsOfType<T>();
                instance = found.Length > 0 ? found[0] : new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Makes this copy the one kept across scenes. A second copy removes itself and gets false.
    /// </summary>
    protected bool Register()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return false;
        }
        instance = (T)this;
        DontDestroyOnLoad(gameObject);
        return true;
    }
}
