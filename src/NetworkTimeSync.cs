using UnityEngine;

/// <summary>
/// The time a message takes to reach the other device, measured from the link's round trip.
/// </summary>
public class NetworkTimeSync : MonoBehaviour
{
    public static NetworkTimeSync Instance { get; private set; }

    /// <summary>One-way time in seconds: half the round trip (which the link gives in milliseconds).</summary>
    public float CurrentPingTime
    {
        get { return NetMessageHandler.GetRTT() / 2000f; }
    }

    private void Awake()
    {
        Instance = this;
    }
}
