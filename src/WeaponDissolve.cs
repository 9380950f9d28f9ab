/*
 * Drives a weapon's dissolve from an Animator float. Each frame the value is written to a shader
 * property on every material of the listed renderers. Fire is shown while the value is below
 * m_fireThreshold, and a pooled smoke object is attached when the value rises across
 * m_smokeThreshold. OnDestroy destroys the material copies created by reading the renderers'
 * materials.
 */
using UnityEngine;

public class WeaponDissolve : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private string m_animParamName;
    [SerializeField]
    private string m_shaderParamName;
    [SerializeField]
    private Renderer[] m_renderers;
    [SerializeField]
    private float m_smokeThreshold;
    [SerializeField]
    private float m_fireThreshold;
    [SerializeField]
    private GameObject m_smokePrefab;
    [SerializeField]
    private Transform m_smokeAttachPoint;
    [SerializeField]
    private GameObject m_fire;
    
    private float m_previousValue;
    private bool m_fireActive;
    private bool m_materialsInstanced;

    private void Update()
    {
        float value = m_animator.GetFloat(m_animParamName);

        for(int i = 0; i < m_renderers.Length; i++)
        {
            // Renderer.materials returns per-renderer copies of the materials, which is why the
            // flag is set and OnDestroy later destroys them.
            for(int j = 0; j < m_renderers[i].materials.Length; j++)
            {
                m_renderers[i].materials[j].SetFloat(m_shaderParamName, value);
                m_materialsInstanced = true;
            }
        }

        m_fireActive = value < m_fireThreshold;

        // Comparing against the previous frame spawns smoke once per upward crossing. With a
        // threshold of 0.5, going from 0.4 to 0.6 spawns smoke, while staying at 0.6 does not.
        // Fire is forced off on that frame.
        if (value >= m_smokeThreshold && m_previousValue < m_smokeThreshold)
        {
            GameObject smoke = ObjectPool.Create(m_smokePrefab);
            smoke.transform.SetParent(m_smokeAttachPoint, false);
            m_fireActive = false;
        }

        if (m_fire != null)
        {
            m_fire.SetActive(m_fireActive);
        }

        // The first frame compares against 0, the default value of this field.
        m_previousValue = value;
    }

    private void OnDestroy()
    {
        // Delete any material instances to avoid memory leak.
        if (m_materialsInstanced)
        {
            for (int i = 0; i < m_renderers.Length; i++)
            {
                for (int j = 0; j < m_renderers[i].materials.Length; j++)
                {
                    if (m_renderers[i].materials[j] != null)
                    {
                        Destroy(m_renderers[i].materials[j]);
                    }
                }
            }
        }
    }
}
