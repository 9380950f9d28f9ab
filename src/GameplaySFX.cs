/*
 * Plays the match result sounds and crowd loops in response to messages, subscribing in Start and
 * unsubscribing in OnDestroy. The four result clips share one spot-effects source. Each crowd
 * start handler starts its loop at full volume and sets a target volume of 1. OnStopCrowd only
 * sets the targets to 0. Update then eases each loop's volume toward its target every frame and
 * stops a loop once it has faded out. The bullet-time loop is started and stopped directly, with
 * no fade.
 */
using UnityEngine;

/// <summary>
/// This component performs in game audio functions, such as play the KO, crowd, and outro music.
/// </summary>
public class GameplaySFX : MonoBehaviour
{
    /// <summary>
    /// Audio plays when player KOs the enemy
    /// </summary>
    [SerializeField]
    private AudioClip m_KO;

    /// <summary>
    /// Audio plays when player wins
    /// </summary>
    [SerializeField]
    private AudioClip m_youWin;

    /// <summary>
    /// Audio plays when enemy wins
    /// </summary>
    [SerializeField]
    private AudioClip m_youLose;

    /// <summary>
    /// Audio plays when there is a draw
    /// </summary>
    [SerializeField]
    private AudioClip m_draw;

    /// <summary>
    /// Crowd loop sources; Update changes their volume every frame, moving it toward the matching
    /// target field.
    /// </summary>
    [SerializeField]
    private AudioSource m_winCrowdLoop;

    [SerializeField]
    private AudioSource m_loseCrowdLoop;

    [SerializeField]
    private AudioSource m_drawCrowdLoop;

    /// <summary>
    /// Looping source that the bullet-time messages start and stop at once, without any fade.
    /// </summary>
    [SerializeField]
    private AudioSource m_bulletTimeLoop;

    /// <summary>
    /// One source plays all four result clips, so a new result replaces and cuts off a clip that is
    /// still playing.
    /// </summary>
    [SerializeField]
    private AudioSource m_spotEffects;

    /// <summary>
    /// Targets that Update eases each crowd loop toward: 1 while the crowd is wanted, 0 after
    /// OnStopCrowd. They are 0 until a start message arrives.
    /// </summary>
    private float m_winCrowdTargetVolume;
    private float m_loseCrowdTargetVolume;
    private float m_drawCrowdTargetVolume;

    private void Start()
    {
        // Each handler here is removed again in OnDestroy, which must pass the same method so the
        // subscription is actually dropped.
        MessageSystem.Receive(Message.SFX_KO, OnKO);
        MessageSystem.Receive(Message.SFX_YouWin, OnYouWin);
        MessageSystem.Receive(Message.SFX_YouLose, OnYouLose);
        MessageSystem.Receive(Message.SFX_Draw, OnDraw);
        
        MessageSystem.Receive(Message.SFX_StartCrowdWin, OnStartCrowdWin);
        MessageSystem.Receive(Message.SFX_StartCrowdLose, OnStartCrowdLose);
        MessageSystem.Receive(Message.SFX_StartCrowdDraw, OnStartCrowdDraw);
        MessageSystem.Receive(Message.SFX_StopCrowd, OnStopCrowd);
        MessageSystem.Receive(Message.SFX_StartBulletTime, OnStartBulletTime);
        MessageSystem.Receive(Message.SFX_StopBulletTime, OnStopBulletTime);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.SFX_KO, OnKO);
        MessageSystem.StopReceiving(Message.SFX_YouWin, OnYouWin);
        MessageSystem.StopReceiving(Message.SFX_YouLose, OnYouLose);
        MessageSystem.StopReceiving(Message.SFX_Draw, OnDraw);

        MessageSystem.StopReceiving(Message.SFX_StartCrowdWin, OnStartCrowdWin);
        MessageSystem.StopReceiving(Message.SFX_StartCrowdLose, OnStartCrowdLose);
        MessageSystem.StopReceiving(Message.SFX_StartCrowdDraw, OnStartCrowdDraw);
        MessageSystem.StopReceiving(Message.SFX_StopCrowd, OnStopCrowd);
        MessageSystem.StopReceiving(Message.SFX_StartBulletTime, OnStartBulletTime);
        MessageSystem.StopReceiving(Message.SFX_StopBulletTime, OnStopBulletTime);
    }

    /// <summary>
    /// Setting the clip and then calling Play starts the new clip from its beginning on the shared
    /// source.
    /// </summary>
    private void OnKO(object obj)
    {
        m_spotEffects.clip = m_KO;
        m_spotEffects.Play();
    }

    private void OnYouWin(object obj)
    {
        m_spotEffects.clip = m_youWin;
        m_spotEffects.Play();
    }

    private void OnYouLose(object obj)
    {
        m_spotEffects.clip = m_youLose;
        m_spotEffects.Play();
    }

    private void OnDraw(object obj)
    {
        m_spotEffects.clip = m_draw;
        m_spotEffects.Play();
    }

    private void OnStartCrowdWin(object obj)
    {
        // A start message for a loop that is already playing does nothing. This includes a loop
        // that is still fading out after a stop, so it keeps fading and then stops instead of
        // coming back.
        if (!m_winCrowdLoop.isPlaying)
        {
            m_winCrowdLoop.Play();
            m_winCrowdTargetVolume = 1.0f;

            // The volume jumps straight to full with no fade-in. Because it already equals the
            // target, Update leaves it at 1.
            m_winCrowdLoop.volume = 1.0f;
        }
    }

    private void OnStartCrowdLose(object obj)
    {
        if (!m_loseCrowdLoop.isPlaying)
        {
            m_loseCrowdLoop.Play();
            m_loseCrowdTargetVolume = 1.0f;

            m_loseCrowdLoop.volume = 1.0f;
        }
    }

    private void OnStartCrowdDraw(object obj)
    {
        if (!m_drawCrowdLoop.isPlaying)
        {
            m_drawCrowdLoop.Play();
            m_drawCrowdTargetVolume = 1.0f;

            m_drawCrowdLoop.volume = 1.0f;
        }
    }

    /// <summary>
    /// The loops are not stopped here. Update fades each one and stops it once its volume falls
    /// below the threshold.
    /// </summary>
    private void OnStopCrowd(object obj)
    {
        m_loseCrowdTargetVolume = 0.0f;
        m_winCrowdTargetVolume = 0.0f;
        m_drawCrowdTargetVolume = 0.0f;
    }

    private void OnStartBulletTime(object obj)
    {
        m_bulletTimeLoop.Play();
    }

    private void OnStopBulletTime(object obj)
    {
        m_bulletTimeLoop.Stop();
    }

    /// <summary>
    /// Each frame Lerp closes a deltaTime fraction of the gap. At 60 fps, a volume of 1 becomes
    /// about 0.983 after one frame and falls below 0.01 after about 275 frames, roughly 4.6
    /// seconds. Lerp clamps t to 1, so a frame that takes a second or longer jumps straight to the
    /// target.
    /// </summary>
    private void Update()
    {
        // The null checks let this component run even if any of the crowd sources is left
        // unassigned.
        if (m_loseCrowdLoop != null)
        {
            m_loseCrowdLoop.volume = Mathf.Lerp(m_loseCrowdLoop.volume, m_loseCrowdTargetVolume, Time.deltaTime);
            // A loop still audible at full target is never stopped, because only a target of 0 can
            // bring its volume under 0.01.
            if (m_loseCrowdLoop.isPlaying && m_loseCrowdLoop.volume < 0.01f)
            {
                m_loseCrowdLoop.Stop();
                Logger.Log("Lose crowd loop stopped");
            }
        }

        if (m_winCrowdLoop != null)
        {
            m_winCrowdLoop.volume = Mathf.Lerp(m_winCrowdLoop.volume, m_winCrowdTargetVolume, Time.deltaTime);
            if (m_winCrowdLoop.isPlaying && m_winCrowdLoop.volume < 0.01f)
            {
                m_winCrowdLoop.Stop();
                Logger.Log("Win crowd loop stopped");
            }
        }

        if (m_drawCrowdLoop != null)
        {
            m_drawCrowdLoop.volume = Mathf.Lerp(m_drawCrowdLoop.volume, m_drawCrowdTargetVolume, Time.deltaTime);
            if (m_drawCrowdLoop.isPlaying && m_drawCrowdLoop.volume < 0.01f)
            {
                m_drawCrowdLoop.Stop();
                Logger.Log("Draw crowd loop stopped");
            }
        }
    }
}
