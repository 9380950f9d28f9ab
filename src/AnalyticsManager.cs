/*
 * Gates every Firebase Analytics call behind one enable flag held on a single scene component.
 * Each static Track or LogEvent method resolves Instance, which reuses a component found in the
 * scene or creates one on a new GameObject. It then checks enableAnalytics and only then forwards
 * an event to FirebaseAnalytics. Awake can clear the flag once for editor and debug builds, so
 * every later call on that instance drops its event.
 */
using Firebase.Analytics;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
	static AnalyticsManager instance;
 
	public static AnalyticsManager Instance
	{
		get
		{
			// The lookup runs only while the cached field is null, and a component found in the
			// scene is used before a new one is created, so that component's inspector settings
			// apply.
			if(instance == null)
			{
				instance = FindObjectOfType<AnalyticsManager>();
				if(instance == null)
				{
					var go = new GameObject("AnalyticsManager");
					// AddComponent runs Awake at once on the new active object, so dev-build
					// muting is applied before the first enable check; this instance uses the
					// serialized defaults, both true.
					instance = go.AddComponent<AnalyticsManager>();
				}
			}
			return instance;
		}
    }

    [Tooltip("Should analytics events be sent?")]
    [SerializeField]
    bool enableAnalytics = true;

    [Tooltip("Should analytics events be muted from dev builds?")]
    [SerializeField]
    bool muteDevBuilds = true;

    /// <summary>
    /// Sent as the virtual currency name on both the spend and the earn events.
    /// </summary>
    static readonly string ParameterValue_CurrencyName = "Gold";

    void Awake ()
    {
        // Muting turns the flag off for the rest of this instance's life; nothing in this class
        // turns it back on.
        if (muteDevBuilds)
        {
            if (Application.isEditor || Debug.isDebugBuild)
            {
                enableAnalytics = false;
            }
        }
    }

    public static void TrackGameLaunch ()
    {
        if (Instance.enableAnalytics)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
        }
    }

    public static void TrackIngameCurrencySpend (string itemName, long cost)
    {
        if(Instance.enableAnalytics)
        {
            // For example, spending 250 on an item named Sword logs a spend event with item name
            // Sword, currency name Gold and value 250.
            var parameters = new Parameter[] 
            {
                new Parameter (FirebaseAnalytics.ParameterItemName, itemName),
                new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, ParameterValue_CurrencyName),
                new Parameter (FirebaseAnalytics.ParameterValue, cost)
            };

            FirebaseAnalytics.LogEvent (FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
        }
    }

    public static void TrackIngameCurrencyEarned (long value)
    {
        if (Instance.enableAnalytics)
        {
            var parameters = new Parameter[] 
            {
                new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, ParameterValue_CurrencyName),
                new Parameter (FirebaseAnalytics.ParameterValue, value)
            };

            FirebaseAnalytics.LogEvent (FirebaseAnalytics.EventEarnVirtualCurrency, parameters);
        }
    }

    /// <summary>
    /// The cost goes in as a double value alongside the currency code, transaction id and item id,
    /// all in one ecommerce purchase event.
    /// </summary>
    public static void TrackPurchase (string itemId, string transactionId, string currency, double cost)
    {
        if(Instance.enableAnalytics)
        {
            var parameters = new Parameter[] 
            {
                new Parameter (FirebaseAnalytics.ParameterCurrency, currency),
                new Parameter (FirebaseAnalytics.ParameterValue, cost),
                new Parameter (FirebaseAnalytics.ParameterTransactionId, transactionId),
                new Parameter (FirebaseAnalytics.ParameterItemId, itemId)
            };

            FirebaseAnalytics.LogEvent (FirebaseAnalytics.EventEcommercePurchase, parameters);
        }
    }

    public static void TrackAdvertView (string location)
    {
        if (Instance.enableAnalytics)
        {
            var parameters = new Parameter[] 
            {
                new Parameter (FirebaseAnalytics.ParameterItemLocationId, location)
            };

            // Uses a custom event name rather than a Firebase constant, with the ad location
            // passed as the item location id.
            FirebaseAnalytics.LogEvent ("AdView", parameters);
        }
    }

	/// <summary>
	/// These overloads add only the enable check; each forwards to the FirebaseAnalytics.LogEvent
	/// overload with the same parameter types.
	/// </summary>
	public static void LogEvent(string name)
	{
		if(Instance.enableAnalytics)
		{
			FirebaseAnalytics.LogEvent(name);
		}
    }

	public static void LogEvent(string name, params Parameter[] parameters)
	{
		if(Instance.enableAnalytics)
		{
			FirebaseAnalytics.LogEvent(name, parameters);
		}
    }

	public static void LogEvent(string name, string parameterName, double parameterValue)
	{
		if(Instance.enableAnalytics)
		{
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}
    }

	public static void LogEvent(string name, string parameterName, int parameterValue)
	{
		if(Instance.enableAnalytics)
		{
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}
    }

	public static void LogEvent(string name, string parameterName, long parameterValue)
	{
		if(Instance.enableAnalytics)
		{
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}
    }

	public static void LogEvent(string name, string parameterName, string parameterValue)
	{
		if(Instance.enableAnalytics)
		{
			FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
		}
	}
}
