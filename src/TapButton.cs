/*
 * A tap target for a timed note. Each frame it compares TrackTime with TriggerTime, scales its
 * frame toward the hit moment, and reports hits or misses through TapCallback. A hit comes from
 * HitNote, which is either called directly or triggered by a touch-down gesture inside m_tapArea
 * when GestureControlled is set. TrackTime is read here but never advanced, and TapCallback is
 * invoked without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TapButton : MonoBehaviour
{
    public System.Action<GameData.HitQuality, float, TapButton> TapCallback;
    public float TrackTime;
    public float TriggerTime;
    public uint NoteIndex;
    public float WindowSize;
    public bool NetworkControlled;
    public bool GestureControlled;
    public bool AutoMissTaps;
    [SerializeField]
    private RectTransform m_frame;
    [SerializeField]
    private RectTransform m_tapArea;
    [SerializeField]
    private float m_maxSize;
    [SerializeField]
    private TextMeshProUGUI m_label;

    private void OnEnable()
    {
        // The subscription depends on GestureControlled at enable time. OnDisable checks the same
        // flag, so the two calls stay paired.
        if (InputHandler.Instance != null && GestureControlled)
        {
            InputHandler.Instance.Subscribe(OnGesture);
        }
    }

    private void OnDisable()
    {
        if (InputHandler.Instance != null && GestureControlled)
        {
            InputHandler.Instance.UnSubscribe(OnGesture);
        }

        // Passing true includes inactive children, so an AIIntention under this button is removed
        // even when it is inactive.
        AIIntention intention = GetComponentInChildren<AIIntention>(true);

        if (intention != null)
        {
            Destroy(intention);
        }
    }

    public void Reset()
    {
        m_frame.localScale = new Vector2(m_maxSize, m_maxSize);
    }

    public void SetText(string text)
    {
        m_label.text = text;
    }

    private void OnGesture(InputHandler.Gesture gesture)
    {
        if (gesture.m_gestureType == InputHandler.GestureType.TouchDown &&
            RectTransformUtility.RectangleContainsScreenPoint(m_tapArea, new Vector2(gesture.m_position.x, gesture.m_position.y), Camera.main))
        {
            HitNote();
        }
    }

    public void HitNote()
    {
        // delta is negative before the trigger time and positive after it. The quality lookup uses
        // its absolute value, while the callback receives the signed delta.
        float delta = TrackTime - TriggerTime;
        GameData.HitQuality quality = GameConfig.Instance.GetHitQuality(Mathf.Abs(delta));
        TapCallback(quality, delta, this);
    }

    private void Update()
    {
        float delta = TrackTime - TriggerTime;

        // Once delta passes the OK threshold, a miss is reported on this frame and on every later
        // frame while the condition holds and the button stays enabled.
        if (AutoMissTaps && GameConfig.Instance != null && delta > GameConfig.Instance.GetThreshold(GameData.HitQuality.OK))
        {
            TapCallback(GameData.HitQuality.Miss, delta, this);
        }

        if (WindowSize > 0.0f)
        {
            // For example, with WindowSize 2 and delta -0.5, timeScale is 0.25, so the scale sits
            // a quarter of the way from 1 to m_maxSize. At or after the trigger, the clamp gives 0
            // and the scale is 1.
            float timeScale = Mathf.Clamp01(-delta / WindowSize);
            Vector2 maxSize = new Vector2(m_maxSize, m_maxSize);
            m_frame.localScale = Vector2.Lerp(Vector2.one, maxSize, timeScale);
        }
    }
}
