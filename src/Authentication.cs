/*
 * Signs the local player in through Unity's Social API and logs the outcome. Authenticate passes a
 * callback that reports success with the gamecenter method string, an empty token and the platform
 * user id and name, or reports failure with an empty message. Both handlers only write to Logger.
 */
using UnityEngine;

public class Authentication : MonoBehaviour
{
    private static Authentication s_instance = null;

    public static Authentication Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("Authentication");
                s_instance = go.AddComponent<Authentication>();
            }

            return s_instance; 
        }
    }

    private void Awake()
    {
        // Objects created by the Instance getter run Awake during AddComponent and so register
        // themselves here too; a scene-placed instance overwrites the field when it wakes.
        s_instance = this;
    }

    public void Authenticate()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success == true)
            {
                AuthedSuccessfullyWithThirdParty ("gamecenter", string.Empty, Social.localUser.id, Social.localUser.userName);
            }
            else
            {
				FailedThirdPartyLogin(string.Empty);
            }
        });
    }

    // Third-party auth success callback
    private void AuthedSuccessfullyWithThirdParty(string authMethod, string accessToken, string userId, string playerName)
    {
        Logger.Log(string.Format("Authed successfully with {0}, player name is {1}", authMethod, playerName));
    }

    // Third-party auth failure callback
    private void FailedThirdPartyLogin(string errorMessage)
    {
        Logger.Log("Failed to auth with 3rd party API, error was " + errorMessage);
    }
}
