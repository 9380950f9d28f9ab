using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manages turning off all screens other than the battle UI. 
/// Also uses the battle countdown images.
/// </summary>
public class Battle : UIScreen
{
    /// <summary>
    /// Pause before the opening sync and countdown; skipped in EditorTest mode.
    /// </summary>
    [SerializeField]
    private float m_initialDelay;

    [SerializeField]
    private float m_timeDelay;

    [SerializeField]
    private GameObject[] m_danceCountDownObjects;

    [SerializeField]
    private GameObject[] m_powerUpCountDownObjects;

    [SerializeField]
    private GameObject m_rootObject;

    [SerializeField]
    private AudioClip[] m_danceSFX;

    [SerializeField]
    private AudioClip[] m_powerUpSFX;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        // Removed again in OnScreenExit; a KO or slow-down aborts any countdown.
        MessageSystem.Receive(Message.TriggerDanceCountdown, OnDanceCountdown);
        MessageSystem.Receive(Message.TriggerPowerUpCountdown, OnPowerUpCountdown);
        MessageSystem.Receive(Message.PlayerWonByKO, CancelCountdown);
        MessageSystem.Receive(Message.TriggerSlowDown, CancelCountdown);
        MessageSystem.Receive(Message.LostConnection, OnLostConnection);
        HideAllObjects();
        // Hidden first so objects left active by an earlier run do not show over the first digit.
        StartCoroutine(InitialCountdownSequence());
    }

    private void HideAllObjects()
    {
        for (int i = 0; i < m_danceCountDownObjects.Length; i++)
        {
            m_danceCountDownObjects[i].SetActive(false);
        }
        for (int i = 0; i < m_powerUpCountDownObjects.Length; i++)
        {
            m_powerUpCountDownObjects[i].SetActive(false);
        }
    }

    public override void OnScreenExit()
    {
        StopAllCoroutines();

        MessageSystem.StopReceiving(Message.LostConnection, OnLostConnection);
        MessageSystem.StopReceiving(Message.TriggerSlowDown, CancelCountdown);
        MessageSystem.StopReceiving(Message.PlayerWonByKO, CancelCountdown);

        MessageSystem.StopReceiving(Message.TriggerPowerUpCountdown, OnPowerUpCountdown);
        MessageSystem.StopReceiving(Message.TriggerDanceCountdown, OnDanceCountdown);

        base.OnScreenExit();
    }

    private void OnDanceCountdown(object obj)
    {
        StartCoroutine(InGameDanceCountdownSequence());
    }

    private void OnPowerUpCountdown(object obj)
    {
        StartCoroutine(InGamePowerUpCountdownSequence());
    }

    private void OnLostConnection(object obj)
    {
        Logger.Log("Battle received lost connection message");

        ScreenControl.RequestScreenChange("LostConnection");
    }

    private void CancelCountdown(object obj)
    {
        // Stops every coroutine on this screen, including an in-progress initial countdown and its
        // pending Cleanup.
        StopAllCoroutines();
        HideAllObjects();
    }

    private IEnumerator InitialCountdownSequence()
    {
        HideAllObjects();
        m_rootObject.SetActive(true);

        MessageSystem.Send(Message.ResetPlayers);
        MessageSystem.Send(Message.ShowGameplayUI);

        // EditorTest skips the delay so tests start at once.
        if (GameData.Instance.CurrentMode != GameData.GameMode.EditorTest)
        {
            yield return new WaitForSeconds(m_initialDelay);
        }

        // In a network game this blocks until both sides are ready; offline it waits one frame.
        yield return SynchroniseClientAndServer();

        MessageSystem.Send(Message.CountdownStarted);

        // Ensure players don't enter a beast mode level if they are active already
        MessageSystem.Send(Message.DeactivateBeastCameras);

        // Wait until tutorial is complete!
        while (TutorialManager.TutorialsActive)
        {
            yield return null;
        }
        // m_danceSFX must hold at least as many clips as there are countdown objects.
        for (int i = 0; i < m_danceCountDownObjects.Length; i++)
        {
            m_danceCountDownObjects[i].SetActive(true);
            Utils.Play2DSound(m_danceSFX[i]);

            yield return new WaitForSeconds(m_timeDelay);

            m_danceCountDownObjects[i].SetActive(false);
        }

        // Sent only after the last digit; cancelling earlier means this message is never sent.
        MessageSystem.Send(Message.CountdownComplete);

        StartCoroutine(Cleanup(0.5f)); // Wait until the last digit has passed, then turn off the parent screen
    }

    private IEnumerator InGameDanceCountdownSequence()
    {
        HideAllObjects();
        m_rootObject.SetActive(true);

        // Wait until tutorial is complete!
        while (TutorialManager.TutorialsActive)
        {
            yield return null;
        }

        for (int i = 0; i < m_danceCountDownObjects.Length; i++)
        {
            m_danceCountDownObjects[i].SetActive(true);
            Utils.Play2DSound(m_danceSFX[i]);

            // Uses CountdownSpeed from GameData, unlike the opening countdown's fixed m_timeDelay.
            yield return new WaitForSeconds(GameData.Instance.CountdownSpeed);

            m_danceCountDownObjects[i].SetActive(false);
        }

        StartCoroutine(Cleanup(0.5f)); // Wait until the last digit has passed, then turn off the parent screen
    }

    private IEnumerator InGamePowerUpCountdownSequence()
    {
        HideAllObjects();
        m_rootObject.SetActive(true);

        // Wait until tutorial is complete!
        while (TutorialManager.TutorialsActive)
        {
            yield return null;
        }

        for (int i = 0; i < m_powerUpCountDownObjects.Length; i++)
        {
            m_powerUpCountDownObjects[i].SetActive(true);
            // m_powerUpSFX must hold at least as many clips as there are power-up countdown
            // objects.
            Utils.Play2DSound(m_powerUpSFX[i]);

            yield return new WaitForSeconds(GameData.Instance.CountdownSpeed);

            m_powerUpCountDownObjects[i].SetActive(false);
        }

        StartCoroutine(Cleanup(0.5f)); // Wait until the last digit has passed, then turn off the parent screen
    }

    private IEnumerator Cleanup(float exitTime)
    {
        if (GameData.Instance.CurrentMode != GameData.GameMode.EditorTest)
        {
            yield return new WaitForSeconds(exitTime);
        }

        // Hides the whole countdown root once the last digit has had time to show.
        m_rootObject.SetActive(false);
    }

    // Blocks client and server until they are both ready and synchronised.
    private IEnumerator SynchroniseClientAndServer()
    {
        if (OnlineSystem.IsNetworkGame)
        {
            // The server flags itself ready and waits for the client; the client waits first, then
            // signals.
            if (OnlineSystem.IsServer)
            {
                // Mark server as ready
                Matchmaking.Instance.LocalReady = true;

                // Now wait until client is ready
                while (!Matchmaking.Instance.RemoteReady)
                {
                    yield return null;
                }

                // Wait an extra beat so both clients are finished before play balance is applied.
                yield return new WaitForSeconds(1.0f);                
            }
            else if (OnlineSystem.IsClient)
            {
                // Wait an extra beat so both clients are finished before play balance is applied.
                yield return new WaitForSeconds(1.0f);

                // Sent after the client's one-second wait, so the server's own one-second wait
                // starts roughly after the client's.
                Matchmaking.Instance.SendReadyMessage();

                // Wait until server is ready
                while (!Matchmaking.Instance.RemoteReady)
                {
                    yield return null;
                }

                // Server has received you are ready - offset time by ping time then allow match to begin
                float timeToWait = 1.0f - NetworkTimeSync.Instance.CurrentPingTime;
                // Adds the difference in audio calibration between the two devices; e.g. a local
                // 0.05 and remote 0.02 add 0.03 s.
                float calibrationDifference = (AudioLatency.CalibrationOffset - Matchmaking.Instance.RemoteCalibration);
                Logger.Log(LogChannel.Networking, string.Format("Calibration offset is {0}", calibrationDifference));

                // A negative total just makes WaitForSeconds return on the next frame.
                yield return new WaitForSeconds(timeToWait + calibrationDifference);
            }
        }
        else
        {
            yield return null;
        }
    }
}
