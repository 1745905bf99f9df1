/*
 * Gives each MonoBehaviour type T one shared instance. It looks the object up in the scene on
 * first access and caches it rather than creating one. Once the cached object receives
 * OnApplicationQuit, Instance returns null for the rest of the run.
 */
using UnityEngine;

public class PrefabSingleton<T> : MonoBehaviour where T : MonoBehaviour {

    /// <summary>
    /// Static fields of a generic class exist once per T, so each singleton type has its own lock,
    /// instance and quit flag.
    /// </summary>
    private static object _lock = new object();

    private static T _instance;

    private static bool applicationIsQuitting = false;

    public static bool IsReady () {
        return _instance != null;
    }

    public static T Instance {
        get {
            if (applicationIsQuitting) {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
                    "' already destroyed on application quit." +
                    " Won't create again - returning null.");
                return null;
            }

            lock (_lock) {
                if (_instance == null) {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With several objects of type T, the first one found stays cached and is
                    // returned, with an error logged.
                    if (FindObjectsOfType(typeof(T)).Length > 1) {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null) {
                        Debug.LogError("[Singleton] Please add singleton prefab to scene!");

                    } else {
                        Debug.Log("[Singleton] Using instance already created: " +
                            _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }
    }

    public void OnApplicationQuit() {

        // Only the cached object sets the flag, so other objects of type T quitting have no
        // effect.
        if (_instance != null && _instance.gameObject == gameObject) {
            applicationIsQuitting = true;
        }
    }
}
