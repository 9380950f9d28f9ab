/*
 * Drives the battle bar intro and the light beam reactions during play. On Start and on player
 * reset it snaps the beams to their first frame and hides the bar fill, centre object, glow and
 * extra effects. When the countdown completes, a coroutine plays every intro clip, waits for the
 * longest, fills the bars to half and then reveals the hidden parts. Note hits replay a player's
 * shoot clip, and a win plays a destruct clip on the other beam.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIAnimationSequencer : MonoBehaviour
{
    [SerializeField]
    private Animation[] m_lightBeamAnims;

    [SerializeField]
    private BattleBar m_battleBar;

    [SerializeField]
    private GameObject m_barGlow;

    [SerializeField]
    private float m_barSpeed;

    [SerializeField]
    private GameObject[] m_miscEffects;

    [SerializeField]
    private string[] m_introAnimNames;

    [SerializeField]
    private string[] m_shootAnimNames;

    [SerializeField]
    private string[] m_destructAnimNames;
    
    [SerializeField]
    private AudioClip m_introSound;

    private GameObject m_centreObject;
    private Image[] m_bars;

    private void Start()
    {
        MessageSystem.Receive(Message.CountdownComplete, OnCountdownComplete);
        MessageSystem.Receive(Message.ResetPlayers, OnPlayerReset);
        MessageSystem.Receive(Message.PlayerHitNoteVFX, OnPlayerHitNote);
        MessageSystem.Receive(Message.PlayerWon, OnPlayerWon);

        SetInitialPositions();
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.CountdownComplete, OnCountdownComplete);
        MessageSystem.StopReceiving(Message.ResetPlayers, OnPlayerReset);
        MessageSystem.StopReceiving(Message.PlayerHitNoteVFX, OnPlayerHitNote);
        MessageSystem.StopReceiving(Message.PlayerWon, OnPlayerWon);
    }

    private void OnPlayerReset(object obj)
    {
        // Stopping coroutines first keeps a running intro from re-enabling the effects just after
        // they are reset.
        StopAllCoroutines();
        SetInitialPositions();
    }

    private void SetInitialPositions()
    {
        // Sample animations at start to ensure they don't play from the end when enabled
        for (int i = 0; i < m_introAnimNames.Length; i++)
        {
            // The intro name array drives this loop and also indexes the beam array, so it must
            // not be longer than m_lightBeamAnims.
            AnimationClip introAnim = m_lightBeamAnims[i].GetClip(m_introAnimNames[i]);
            introAnim.SampleAnimation(m_lightBeamAnims[i].gameObject, 0.0f);
        }

        m_barGlow.SetActive(false);

        m_centreObject = m_battleBar.GetCentreObject();
        m_bars = m_battleBar.GetBarImages();

        // set this to be visible during flash sequence
        m_battleBar.SetIntroActive(true);

        foreach (Image img in m_bars)
        {
            img.fillAmount = 0.0f;
        }

        foreach (GameObject obj in m_miscEffects)
        {
            obj.SetActive(false);
        }

        m_centreObject.SetActive(false);
    }

    private void OnCountdownComplete(object obj)
    {
        StartCoroutine(AnimationSequence());
    }

    private IEnumerator AnimationSequence()
    {
        float animLength = 0.0f;
        
        if (m_introSound != null)
        {
            Utils.Play2DSound(m_introSound, false);
        }
        
        for (int i = 0; i < m_lightBeamAnims.Length; i++)
        {
            AnimationClip introAnim = m_lightBeamAnims[i].GetClip(m_introAnimNames[i]);
            m_lightBeamAnims[i].Play(m_introAnimNames[i]);
            // The wait is the longest intro clip: clips of 1.2 and 2.0 seconds wait 2.0.
            animLength = Mathf.Max(animLength, introAnim.length);
        }

        yield return new WaitForSeconds(animLength);
        
        for (int i = 0; i < m_lightBeamAnims.Length; i++)
        {
            m_lightBeamAnims[i].Stop();
        }

        // The bars fill together to 0.5.
        float t = 0.0f;
        while (t < 0.5f)
        {
            // t grows by deltaTime times m_barSpeed each frame, so at speed 1 the fill takes about
            // half a second. The Min clamps the final step: 0.48 plus 0.05 is held at 0.5.
            t += Time.deltaTime * m_barSpeed;
            for (int i = 0; i < m_bars.Length; i++)
            {
                m_bars[i].fillAmount = Mathf.Min(t, 0.5f);
            }

            yield return null;
        }

        m_centreObject.SetActive(true);
        m_battleBar.SetIntroActive(false);
        m_barGlow.SetActive(true);

        foreach (GameObject obj in m_miscEffects)
        {
            obj.SetActive(true);
        }   
    }

    void OnPlayerHitNote(object obj)
    {
        MessagePayload.HitAccuracy messagePayload = (MessagePayload.HitAccuracy)obj;
        // Misses leave the beam alone. Any other quality restarts the shoot clip from its start,
        // because Stop and Rewind clear whatever clip was playing.
        if (messagePayload != null && messagePayload.Quality != GameData.HitQuality.Miss)
        {
            m_lightBeamAnims[messagePayload.PlayerIndex].Stop();
            m_lightBeamAnims[messagePayload.PlayerIndex].Rewind();
            m_lightBeamAnims[messagePayload.PlayerIndex].Play(m_shootAnimNames[messagePayload.PlayerIndex]);
        }
    }

    private void OnPlayerWon(object obj)
    {
        // The payload is read as a player index, and 1 minus it picks the other of the two beams:
        // 0 gives 1 and 1 gives 0.
        int playerIndex = 1 - (int)obj;
        m_lightBeamAnims[playerIndex].Play(m_destructAnimNames[playerIndex]);
    }
}
