using UnityEngine;

/// <summary>
/// The armour ability's shield over the player's hit zone: its strength shows how much armour is left, and
/// it goes back to the pool when destroyed.
/// </summary>
public class ForceField : MonoBehaviour
{
    [SerializeField] private Transform m_shield;

    private float m_strength;

    public float Strength
    {
        get { return m_strength; }
        set
        {
            m_strength = Mathf.Clamp01(value);
            m_shield.localScale = Vector3.one * m_strength;
        }
    }

    public void Destruct()
    {
        Strength = 0f;
        ObjectPool.Remove(gameObject);
    }
}
