//-----------------------------------------------------
// ModeSelect.cs - screen for solo, local duel, online duel menu
//-----------------------------------------------------
using UnityEngine;

public class ModeSelect : UIScreen
{
    [SerializeField]
    private GameObject m_onlineDuelButtonActive;

    [SerializeField]
    private GameObject m_onlineDuelButtonDisabled;

    [SerializeField]
    private GameObject m_localDuelButtonActive;

    [SerializeField]
    private GameObject m_localDuelButtonDisabled;

    [SerializeField]
    private GameObject m_aiTestButton;


    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        MessageSystem.Send(Message.ShowFELogo, true);
        MessageSystem.Send(Message.ShowFENewsTicker, false);
        MessageSystem.Send(Message.ShowFETitleBar, true);
        MessageSystem.Send(Message.ShowFELeftSocialButtons, false);
        MessageSystem.Send(Message.ShowFERightSocialButtons, false);
        MessageSystem.Send(Message.ShowFEGroupSocialButtons, false);
        MessageSystem.Send(Message.ShowFEBackground, true);
        MessageSystem.Send(Message.ShowTitleBarButtons, true);

        // Copies the player's saved character, arena and champion into slot 1 of the shared game
        // data each time this menu opens.
        GameData.Instance.Characters[1] = PlayerProgression.SelectedCharacter;
        GameData.Instance.Arenas[1] = PlayerProgression.SelectedArena;
        GameData.Instance.Champions[1] = PlayerProgression.SelectedChampion;

        m_aiTestButton.SetActive(false);

        // Online duel needs both an authenticated BrainCloud session and a finished game, while
        // local duel needs only the finished game. Each option has exactly one of its active or
        // disabled button objects shown.
        var authenticated = BrainCloudWrapper.GetBC().IsAuthenticated();

        var canPlay = PlayerProgression.HasPlayedAGame;

        m_onlineDuelButtonActive.SetActive(authenticated && canPlay);
        m_onlineDuelButtonDisabled.SetActive(!(authenticated && canPlay));

        m_localDuelButtonActive.SetActive(canPlay);
        m_localDuelButtonDisabled.SetActive(!canPlay);

        // Resets the mode to Solo on every entry, so a mode chosen on an earlier visit does not
        // carry over before ModeSelected runs.
        GameData.Instance.CurrentMode = GameData.GameMode.Solo;
    }


    /// <summary>
    /// Takes a GameData.GameMode value as an int and casts it directly. Both duel modes go to track
    /// difficulty selection, AIBattle goes to its setup screen, and every other value goes through
    /// a random track to personalisation.
    /// </summary>
    public void ModeSelected(int mode)
    {
        PlayForwardSound();

        GameData.Instance.CurrentMode = (GameData.GameMode)mode;

        if (GameData.Instance.CurrentMode == GameData.GameMode.OnlineDuel ||
            (GameData.Instance.CurrentMode == GameData.GameMode.LocalDuel))
        {
            RequestScreenChange("TrackDifficultySelect");
        }
        else if (GameData.Instance.CurrentMode == GameData.GameMode.AIBattle)
        {
            RequestScreenChange("AIBattleSetup");
        }           
        else
        {
            // Any mode other than OnlineDuel, LocalDuel or AIBattle gets a random track and skips
            // track selection.
            Utils.GenerateRandomTrack();
            RequestScreenChange("Personalise");
        }
    }

    /// <summary>
    /// Returns to TitleScreen through the static ScreenControl, unlike the inherited
    /// RequestScreenChange that ModeSelected uses.
    /// </summary>
    public void OnBackPressed()
    {
        PlayBackSound();

        ScreenControl.RequestScreenChange("TitleScreen");
    }
}
