using UnityEngine;

/// <summary>
/// The game's online side: the role this device plays in a network match (set by Matchmaking), and
/// the live challenge being played.
/// </summary>
public class OnlineSystem : MonoBehaviour
{
    public static OnlineSystem Instance { get; private set; }

    public static bool IsServer { get; set; }

    public static bool IsClient { get; set; }

    public static bool IsNetworkGame
    {
        get { return IsServer || IsClient; }
    }

    public ChallengeMatch CurrentChallengeMatch;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
