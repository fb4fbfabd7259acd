/*
 * Generic base that gives each component type T one shared instance. The instance is searched for
 * on access while none is cached, and an error is logged and null returned if none exists.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;
    private bool _isDontDestroy;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }

            if (_instance == null)
            {
                Debug.LogError(typeof(T) + ": no instance add to game ");
            }

            return _instance;
        }
    }

    /// <summary>
    /// Setting true makes the object survive scene loads; setting false later does not undo that.
    /// </summary>
    public bool isDontDestroy
    {
        set
        {
            _isDontDestroy = value;
            if (_isDontDestroy)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
