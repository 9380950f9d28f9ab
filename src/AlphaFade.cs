/*
 * Fades the alpha of a group of UI Images toward a target set by SetTarget, starting fully
 * transparent. Update idles until the target and the current alpha differ by at least the
 * tolerance. It then eases toward the target each frame and snaps onto it once close enough.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaFade : MonoBehaviour
{
    [SerializeField]
    private Image[] m_targets;
    [SerializeField]
    private float m_speed;
    [SerializeField]
    private float m_tolerance;

    private float m_current;
    private float m_target;
    private bool m_active;

    private void Awake()
    {
        m_target = 0.0f;
        m_current = 0.0f;
        m_active = false;
        for (int i = 0; i < m_targets.Length; i++)
        {
            Color c = m_targets[i].color;
            c.a = m_current;
            m_targets[i].color = c;
        }
    }

    public void SetTarget(float target)
    {
        m_target = Mathf.Clamp01(target);
    }

    private void Update()
    {
        if (m_active)
        {
            // Each frame closes a fixed fraction of the remaining gap. With speed 5 and 0.02 s
            // frames, a fade from 0 to 1 reaches 0.1 after one frame. Mathf.Lerp clamps that
            // fraction at 1.
            m_current = Mathf.Lerp(m_current, m_target, Time.deltaTime * m_speed);
            if(Mathf.Abs(m_target - m_current) < m_tolerance)
            {
                m_current = m_target;
                m_active = false;
            }

            for (int i = 0; i < m_targets.Length; i++)
            {
                Color c = m_targets[i].color;
                c.a = m_current;
                m_targets[i].color = c;
            }
        }
        else
        {
            if( Mathf.Abs(m_target - m_current) >= m_tolerance)
            {
                m_active = true;
            }
        }
    }
}
