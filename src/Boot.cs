using UnityEngine;
using UnityEngine.SceneManagement;

// Some prefabs (ie DeviceInfoWrapper and AudioLatency) use DontDestroyOnLoad, which is great
// as it avoids waiting for calls like NativeCalls.InitFromUnity(Screen.width, Screen.height)
// However this can cause problems if a prefab was dragged from the project into the scene, with the intention of overriding
// the properties.  Once the first instance uses DontDestroyOnLoad no other instances are allowed to exist.

// If a searchable model was completed and a device in_tray notification arrives, the game may
// reload the searchable and find more than 1 prefab, this is because they don't get destroyed at
// the end of the scene.  One way around this is to use isLoaded from spawnedPrefabs.cs.
public class Boot : MonoBehaviour
{
	private void Start()
	{
        // Defensive wrapper;
        // Sometimes it's easier to work on a searchable or component on it's own, which has the
        // side effect of causing the prefabs that use DontDestroyOnLoad to be added to the scene.
        // GameData.instance is on the Initialiser, so if we find it wasn't then instead of loading
        // Initialiser, we can just Destroy the game object.
        if ( GameData.Instance == null )
        {
		    SceneManager.LoadScene( 0 );
        }
        else
        {
            Destroy( gameObject );
        }
	}
}
