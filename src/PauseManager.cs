/*
 * Toggles pausing of gameplay and shows a pause menu whose buttons resume or leave the match.
 * Awake sets the static instance, so `Instance` is null until then. Pausing records
 * `Time.timeScale` and zeroes it only in modes other than live challenge and online duel.
 * Unpausing restores the recorded value. Each menu callback calls `ChangePauseStatus` again to
 * unpause before any quit or retry message is sent. The tutorial methods set the state directly
 * without a popup.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
    public Track Track;
    public BeastHandler BeastHandler;

    private static PauseManager s_instance;
    private bool m_paused;
    private float m_storedTimeScale;

    public static PauseManager Instance
    {
        get { return s_instance; }
    }

    public bool IsPaused
    {
        get { return m_paused; }
    }

    /// <summary>
    /// False in live challenge and online duel, the modes where pausing leaves time running.
    /// </summary>
    public bool CanTimeStop
    {
        get { return GameData.Instance.CurrentMode != GameData.GameMode.LiveChallenge && GameData.Instance.CurrentMode != GameData.GameMode.OnlineDuel; }
    }

    private void Awake()
    {
        s_instance = this;
    }

    public void ChangePauseStatus()
    {
        m_paused = !m_paused;

        // Listeners get the new state before the time scale changes below.
        MessageSystem.Send(Message.Pause, m_paused);

        // Pause or unpause the timescale.
        if (m_paused)
        {
            m_storedTimeScale = Time.timeScale;
            if (GameData.Instance.CurrentMode != GameData.GameMode.LiveChallenge && GameData.Instance.CurrentMode != GameData.GameMode.OnlineDuel) Time.timeScale = 0;
            // These three modes pass null for retry, so their menu gets no retry callback.
            if (GameData.Instance.CurrentMode == GameData.GameMode.LiveChallenge || GameData.Instance.CurrentMode == GameData.GameMode.RecordingAsyncChallenge || GameData.Instance.CurrentMode == GameData.GameMode.OnlineDuel)
                MessageSystem.Send(Message.ShowPopup, new PauseMenuPopupInitData(() => OnPauseMenuQuit(), null, () => OnPauseMenuCancel()));
            else
                MessageSystem.Send(Message.ShowPopup, new PauseMenuPopupInitData(() => OnPauseMenuQuit(), () => OnPauseMenuRetry(), () => OnPauseMenuCancel()));
        }
        else Time.timeScale = m_storedTimeScale;
    }

    private void OnPauseMenuQuit()
    {
        Logger.Log("PAUSE MANAGER: Quit");
        ChangePauseStatus();
        // Quit and retry both mark the match as paused before the game message goes out.
        Matchmaking.Instance.DidPause = true;
        MessageSystem.Send(Message.QuitGame);
    }

    private void OnPauseMenuRetry()
    {
        Logger.Log("PAUSE MANAGER: Retry");
        ChangePauseStatus();
        Matchmaking.Instance.DidPause = true;
        MessageSystem.Send(Message.RetryGame);
    }

    private void OnPauseMenuCancel()
    {
        Logger.Log("PAUSE MANAGER: Cancel");
        ChangePauseStatus();
    }

    /// <summary>
    /// Sets state outright rather than toggling, and stores no scale.
    /// </summary>
    public void TutorialPause()
    {
        m_paused = true;
        Time.timeScale = 0;
        MessageSystem.Send(Message.Pause, true);
    }

    public void TutorialUnPause()
    {
        m_paused = false;
        // Resumes at scale 1, not at the scale stored by `ChangePauseStatus`.
        Time.timeScale = 1;
        MessageSystem.Send(Message.Pause, false);
    }
}
