using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// 
/// As a note, this is made as MonoBehaviour because we need Coroutines.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    /// <summary>
    /// Lazily filled on first Instance access; one copy per closed generic type T, so each
    /// singleton type keeps its own.
    /// </summary>
    private static T _instance;

    private static object _lock = new object();
	private static bool applicationIsQuitting = false;

    public static T Instance {
        get {

			// Once any singleton has been destroyed this stays true, so every later Instance call
			// returns null instead of building a new object.
			if (applicationIsQuitting) {
				return null;
			}

            lock (_lock) {
                if (_instance == null) {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When several objects of type T exist, the first one found is returned and no
                    // new object is created.
                    if (FindObjectsOfType(typeof(T)).Length > 1) {
                        return _instance;
                    }

                    if (_instance == null) {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        // A created instance survives scene loads; one found already placed in the
                        // scene is left as it is.
                        DontDestroyOnLoad(singleton);
                    } else {
                    }
                }

                return _instance;
            }
        }
    }
	
	/// <summary>
    /// When Unity quits, it destroys objects in a random order.
    /// In principle, a Singleton is only destroyed when application quits.
    /// If any script calls Instance after it have been destroyed, 
    ///   it will create a buggy ghost object that will stay on the Editor scene
    ///   even after stopping playing the Application. Really bad!
    /// So, this was made to be sure we're not creating that buggy ghost object.
    /// </summary>
    public void OnDestroy () {
        // Set on every destroy, not only at quit, so destroying a singleton mid-game also makes
        // Instance return null from then on.
        applicationIsQuitting = true;
    }
}
