using UnityEngine;

/// <summary>
/// Simple rotate script, for animations during ragdoll etc.
/// </summary>
public class SimpleRotate : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_eulerAngles;

    private void Update()
    {
        // m_eulerAngles is in degrees per second, so the speed does not depend on frame rate.
        transform.Rotate(m_eulerAngles * Time.deltaTime);
    }
} 
