/*
 * First screen of the flow. It loads local progression, waits for remote assets and player data,
 * checks the connection, then logs in and downloads player data. Most paths end at "TitleScreen".
 * Anonymous players are offered a login popup, and failures show an error popup or a login-failed
 * popup. The m_spinnerShown field lets ShowSpinner ignore calls that would not change the
 * spinner's state.
 */
using System;
using System.Collections;
using UnityEngine;

public class LandingScreen : UIScreen
{
    #region Serialized and public variables

    [SerializeField] GameObject m_spinner = null;
    /// <summary>
    /// Tracks whether the spinner is currently shown, so a transition is triggered only when the
    /// state changes.
    /// </summary>
    bool m_spinnerShown = false;

    #endregion Serialized and public variables

    #region UI screen implementation

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        MessageSystem.Send(Message.ShowFEBackground, true);

        Utils.MoveTransitionsToStartPoint(m_spinner, Transition.Type.EaseIn);
        // StartCoroutine runs WaitForPlayerData up to its first yield straight away. As a result,
        // the spinner and the asset preload start before Load is called.
        StartCoroutine(WaitForPlayerData());

        PlayerProgression.Load();
        // Slot 1 of each GameData array is filled from saved progression, and
        // OnPlayerDataDownloadSuccess fills it again with the downloaded values.
        GameData.Instance.Characters[1] = PlayerProgression.SelectedCharacter;
        GameData.Instance.Champions[1] = PlayerProgression.SelectedChampion;
        GameData.Instance.Arenas[1] = PlayerProgression.SelectedArena;
    }

    public override void OnScreenExit()
    {
        base.OnScreenExit();
        StopAllCoroutines();
    }

    #endregion UI screen implementation

    #region Private functions

    private void ShowSpinner(bool show)
    {
        if (m_spinnerShown != show)
        {
            Utils.TriggerNonAutoTransitions(m_spinner, show ? Transition.Type.EaseIn : Transition.Type.EaseOut);
            m_spinnerShown = show;
        }
    }

    private IEnumerator WaitForPlayerData()
    {
        Logger.Log(LogChannel.Accounts, "Waiting for player data");

        ShowSpinner(true);

        // Preload all the remote content we need..
        yield return ContentManager.Instance.PreloadAssets();

        // Checks once per frame until the progression load leaves the Loading state.
        while (PlayerProgression.LoadState == PlayerProgression.PlayerDataLoadState.Loading)
        {
            yield return null;
        }
        
        // Do an online check, whether we need to login or just create data, or can check for validity..
        OnlineSystem.Instance.OnlineStatusCheck(OnInternetConnectionValid, OnInternetConnectionFailed);
    }

    private void OnInternetConnectionValid()
    {
        // Anonymous players are offered a login choice rather than being logged in automatically.
        if (PlayerProgression.AuthenticationMethod == OnlineSystem.AuthenticationMethod.Anonymous)
        {
            ShowSpinner(false);
            MessageSystem.Send(Message.ShowPopup, new LoginInitData(OnLoginPopupSelection));
        }
        else
        {
            // Already linked to an account, so the player is logged in with the stored method.
            ShowSpinner(true);
            Logger.Log(LogChannel.Accounts, "Starting BrainCloud login for " + PlayerProgression.AuthenticationMethod);
            OnlineSystem.Instance.LogIn(OnLoginSuccess, OnLoginFailure, PlayerProgression.AuthenticationMethod);
        }
    }

    private void OnInternetConnectionFailed()
    {
        ShowSpinner(false);
        MessageSystem.Send(Message.ShowPopup, new GenericErrorPopupInitData(Localisation.LocString("[[NO_INTERNET_CONNECTION]]"), Localisation.LocString("[[NO_INTERNET_CONNECTION_DESC]]"), OnErrorDismissed));
    }

    private void OnErrorDismissed()
    {
        // SaveDataChanged is sent before leaving offline, with no login or download having
        // happened.
        MessageSystem.Send(Message.SaveDataChanged);
        ScreenControl.RequestScreenChange("TitleScreen");
    }

    private void OnLoginPopupSelection(OnlineSystem.AuthenticationMethod method)
    {
        if (method != OnlineSystem.AuthenticationMethod.Anonymous)
        {
            ShowSpinner(true);
            OnlineSystem.Instance.LogIn(OnLoginSuccess, OnLoginFailure, method);
        }
        else
        {
            // Choosing anonymous from the popup skips login and goes straight to the title screen.
            ScreenControl.RequestScreenChange("TitleScreen");
        }
    }

    private void OnLoginSuccess(JSONObject response)
    {
        Logger.Log(LogChannel.Accounts, "BrainCloud login completed successfully");
        OnlineSystem.Instance.UpdatePlayerData();
        OnlineSystem.Instance.DownloadPlayerData(OnPlayerDataDownloadSuccess, OnPlayerDataDownloadFailure);
    }

    private void OnLoginFailure(int reasonCode, string errorMessage)
    {
        Logger.Log(LogChannel.Accounts, string.Format("Failed to log into braincloud, reason {0}, error {1}", reasonCode, errorMessage));
        ShowSpinner(false);
        // With no network, the player goes straight to the title screen with no popup.
        if (reasonCode == OnlineSystem.Reason_NoNetwork)
        {
            ScreenControl.RequestScreenChange("TitleScreen");
        }
        else if (OnlineSystem.Instance.CurrentAuthenticationMethod != OnlineSystem.AuthenticationMethod.Anonymous)
        {
            // Only a failed non-anonymous login offers the retry popup. A failed anonymous login
            // goes to the title screen.
            MessageSystem.Send(Message.ShowPopup, new LoginFailedInitData(OnFailedLoginSelect));
        }
        else
        {
            ScreenControl.RequestScreenChange("TitleScreen");

        }
    }

    private void OnPlayerDataDownloadSuccess()
    {
        ShowSpinner(false);
        Logger.Log(LogChannel.Accounts, "Player data downloaded successfully!");
        OnlineSystem.Instance.UpdatePlayerData();

        // Null callbacks mean the result of the name update is not waited for.
        BrainCloudWrapper.GetBC().PlayerStateService.UpdatePlayerName(PlayerProgression.Name, null, null, null);
        GameData.Instance.Characters[1] = PlayerProgression.SelectedCharacter;
        GameData.Instance.Champions[1] = PlayerProgression.SelectedChampion;
        GameData.Instance.Arenas[1] = PlayerProgression.SelectedArena;

        ScreenControl.RequestScreenChange("TitleScreen");
    }

    private void OnPlayerDataDownloadFailure(string error)
    {
        Logger.Log(LogChannel.Accounts, "Player data failed to download: " + error);
        ShowSpinner(false);

        ScreenControl.RequestScreenChange("TitleScreen");
    }

    /// <summary>
    /// "retry" reopens the login choice. Any other selection falls back to an anonymous login.
    /// </summary>
    private void OnFailedLoginSelect(string selection)
    {
        if (selection == "retry")
        {
            MessageSystem.Send(Message.ShowPopup, new LoginInitData(OnLoginPopupSelection));
        }
        else
        {
            ShowSpinner(true);
            OnlineSystem.Instance.LogIn(OnLoginSuccess, OnLoginFailure, OnlineSystem.AuthenticationMethod.Anonymous);
        }
    }

    #endregion Private functions
}
