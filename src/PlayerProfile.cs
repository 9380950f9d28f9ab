/*
 * Shows the player's profile screen. On entry it fills the name, level and wins from
 * PlayerProgression, starts an asynchronous load of the selected character's vector image, and
 * asks brainCloud for the player's leaderboard rank, whose success callback writes the rank text.
 * The loaded character is kept in a field so that OnScreenExit can unload it. An edited name is
 * stored and sent to the server only if it is non-empty and passes the name check; otherwise the
 * field shows "GUEST".
 */
using UnityEngine;
using TMPro;

public class PlayerProfile : UIScreen 
{
    [SerializeField]  private TMP_InputField    m_playerName;
    [SerializeField]  private TextMeshProUGUI   m_playerRank;
    [SerializeField]  private TextMeshProUGUI   m_playerLevel;
    [SerializeField]  private TextMeshProUGUI   m_playerWins;
    [SerializeField]  private SVGImporter.SVGImage m_svgImage;

    // The character we have loaded (so we can Unload on screen exit)
    UnlockableItem m_loadedCharacter;

    override public void OnScreenEnter()
    {
        base.OnScreenEnter();

        // Show and hide appropriate UI elements
        MessageSystem.Send(Message.ShowFELogo, false);
        MessageSystem.Send(Message.ShowFETitleBar, false);

        m_playerName.text = PlayerProgression.Name;
        // The rank stays blank until the leaderboard query started by UpdatePlayerRank answers.
        // ParseLeaderboardQuery then sets it to "-" or to a number.
        m_playerRank.text = string.Empty;

        m_playerLevel.text = PlayerProgression.Level.ToString();
        m_playerWins.text = PlayerProgression.NumberOfWins.ToString();

        // Default validation is "Name"
        m_playerName.characterValidation = TMP_InputField.CharacterValidation.Name;

        // Load our character so we can display it
        if (PlayerProgression.SelectedCharacter != null && PlayerProgression.SelectedCharacter != AssetID.Invalid)
        {
            CharacterContent contentData = ContentManager.Instance.GetItem(PlayerProgression.SelectedCharacter) as CharacterContent;
            if (contentData != null)
            {
                // Load finishes through this callback. Only then is the image shown and the
                // character stored for OnScreenExit to unload.
                contentData.Load((item) =>
                {
                    CharacterContent loadedCharacter = item as CharacterContent;
                    m_svgImage.gameObject.SetActive(true);
                    m_svgImage.vectorGraphics = loadedCharacter.FullSVGImage;
                    m_loadedCharacter = loadedCharacter;
                });
            }
        }
        else
        {
            m_svgImage.gameObject.SetActive(false);
        }

        UpdatePlayerRank();
    }

    override public void OnScreenExit()
    {
        // The reference is cleared after unloading so that a later exit does not unload the same
        // item again.
        if (m_loadedCharacter != null)
        {
            m_loadedCharacter.Unload();
            m_loadedCharacter = null;
        }

        base.OnScreenExit();
    }

    public void OnCancelPressed()
    {
        PlayBackSound();
        ScreenControl.RequestScreenBack();
    }

    public void OnNameChanged()
    {
        PlayNeutralButtonSound();

        // An empty name, or one rejected by Profanisaurus.CheckName, is not saved. The input field
        // is reset instead.
        if (!string.IsNullOrEmpty(m_playerName.text)
            && Profanisaurus.CheckName(m_playerName.text))
        {
            PlayerProgression.Name = m_playerName.text;
            PlayerProgression.HasSetName = true;

            // Update the player's name on the server (BrainCloud)
            BrainCloudWrapper.GetBC().PlayerStateService.UpdatePlayerName(PlayerProgression.Name, null, null, null);
        }
        else
        {
            // Guest name
            m_playerName.text = "GUEST";
        }
    }

    /// <summary>
    /// Fetches our rank on the player-centric rank leaderboard
    /// </summary>
    void UpdatePlayerRank()
    {
        BrainCloud.SuccessCallback successCallback = (string jsonResponse, object cbObject) =>
        {
            JSONObject response = new JSONObject(jsonResponse);
            ParseLeaderboardQuery(response);
        };

        BrainCloud.FailureCallback failureCallback = (int status, int reasonCode, string jsonError, object cbObject) =>
        {
            // The retry lambda calls UpdatePlayerRank again, which builds fresh callbacks and
            // sends a new request. When CheckExpired returns false, the warning is logged here.
            if (!OnlineSystem.Instance.CheckExpired(reasonCode, 
                ()=> { UpdatePlayerRank(); }, // Try this again
                ()=> { Logger.LogWarning("Failed player-centric leaderboard query:" + jsonError);})) // No retry
            {
                Logger.LogWarning("Failed player-centric leaderboard query" + jsonError);
            }
        };

        // The arguments ask for the "Player" leaderboard sorted highest first, with 0 entries
        // before and 0 after the player, and with the total size included. This gives the single
        // player-centric entry and the leaderboardSize that ParseLeaderboardQuery reads.
        BrainCloudWrapper.GetBC().SocialLeaderboardService.GetGlobalLeaderboardView(
            "Player",
            BrainCloud.BrainCloudSocialLeaderboard.SortOrder.HIGH_TO_LOW,
            0,
            0,
            true,
            successCallback,
            failureCallback,
            null);
    }

    /// <summary>
    /// Reads our rank from the first entry of the player-centric leaderboard query,
    /// a simple fetch rather than pulling the entire social leaderboard for a faster update of the name screen.
    /// </summary>
    private void ParseLeaderboardQuery(JSONObject response)
    {
        JSONObject data = JsonIdleHelper.GetDataFromJSONResponse(response.ToString());
        JSONObject leaderboardSizeElement = JsonIdleHelper.GetElementFromJSONResponse(data, "leaderboardSize");
        int leaderboardSize = JsonIdleHelper.IntFromObject(leaderboardSizeElement, 0);

        Logger.Log("Leaderboard has total size of " + leaderboardSize);
        // "-" stays shown when leaderboardSize is 0 or missing, or when the leaderboard list is
        // absent or empty.
        m_playerRank.text = "-";

        if (leaderboardSize > 0)
        {
            JSONObject leaderboardElement = JsonIdleHelper.GetElementFromJSONResponse(data, "leaderboard");
            if (leaderboardElement != null && leaderboardElement.list.Count > 0)
            {
                // Get rank from the first entry.
                JSONObject entry = leaderboardElement.list[0];

                // The rank starts at 0 and is filled by reference from the entry's "rank" field.
                int rank = 0;
                Utils.GetIntFromJSON(entry, "rank", ref rank);
                m_playerRank.text = rank.ToString();
            }
        }
        
    }
}
