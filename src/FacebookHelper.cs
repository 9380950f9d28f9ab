/*
 * Logs a player in through the Facebook Unity SDK and passes the result to callbacks. Awake starts
 * SDK initialisation, and FBLogin asks for the public_profile and user_friends read permissions.
 * AuthCallback then reads the access token and user id from the SDK result. It reports either a
 * provider/token/id tuple to the success callback or an error message to the failure callback.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookHelper : MonoBehaviour
{
    /// <summary>
    /// Set by FBLogin and read later by AuthCallback, so only the callbacks from the latest FBLogin
    /// call are used.
    /// </summary>
    private Action<string, string, string, string> successCallback;
    private Action<string> failedCallback;
    void Awake()
    {
        // SetInit only logs whether a session already exists, and OnHideUnity does nothing.
        FB.Init(SetInit, OnHideUnity);
    }

    private void SetInit()
    {
        if (FB.IsLoggedIn)
        {
            Logger.Log("Facebook is logged in");
        }
        else
        {
            Logger.Log("Facebook is not logged in");
        }
    }

    private void OnHideUnity(bool isUnityShown)
    {
    }

    public void FBLogin(Action<string, string, string, string> onSuccess = null, Action<string> onFailed = null)
    { 	
		// Both callbacks are overwritten even when passed as null, which silences that outcome for
		// this login.
		successCallback = onSuccess;
		failedCallback = onFailed;
		var permissions = new List<string>(); 
		permissions.Add("public_profile"); 
		permissions.Add("user_friends"); 
		FB.LogInWithReadPermissions(permissions, AuthCallback ); 
	} 
	private void AuthCallback(IResult result) { 
		// Any non-null Error counts as failure, and the SDK's error text goes to the failure
		// callback.
		if (result.Error != null) { 
			Logger.LogWarning("Facebook Auth error: " + result.RawResult); 
			if (failedCallback != null)
			{
				failedCallback(result.Error);
			}
			
		} else { 
			Logger.Log("Facebook Login result received"); 
			// If there is no success callback or no result dictionary, neither callback is called.
			if (successCallback != null && result.ResultDictionary != null) {
				string fbToken = string.Empty;
                string fbUserId = string.Empty;
                Facebook.Unity.Utilities.TryGetValue<string>(result.ResultDictionary, "access_token", out fbToken);
                Facebook.Unity.Utilities.TryGetValue<string>(result.ResultDictionary, "user_id", out fbUserId);
				
                // A response missing either value becomes a failure, and its message includes
                // whatever was found.
                if (string.IsNullOrEmpty(fbToken) || string.IsNullOrEmpty(fbUserId))
                {
                    if (failedCallback != null)
                    {
                        failedCallback("Facebook returned invalid id and token: id=" + fbUserId + ", token=" + fbToken);
                    }
                }
                else
                {
                    // The arguments are a provider name, the token, the user id and an empty
                    // fourth string.
                    successCallback("facebook", fbToken, fbUserId, string.Empty);
                }
			}
		}
    }	
}
