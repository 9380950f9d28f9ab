/*
 * Keeps one beast object per side, indexed 0 and 1, made under that side's root from a champion
 * prefab. A caller creates a beast first. After that, triggers and floats go to the Animator found
 * under that beast. A call for a side with no beast logs a warning and does nothing.
 * GetAttackAnimation maps a damage amount to one of the attack animations.
 */
using UnityEngine;

/// <summary>
/// The two beasts of a match, made from the players' champions' prefabs, and their animators.
/// </summary>
public class BeastHandler : MonoBehaviour
{
    [SerializeField] private Transform[] m_beastRoots;
    /// <summary>Damage at or above each value takes the attack one level up from Attack1.</summary>
    [SerializeField] private float[] m_attackDamageLevels;

    private readonly GameObject[] m_beasts = new GameObject[2];

    public void CreateBeast(int playerIndex, GameObject championPrefab)
    {
        // Making a beast again for the same side replaces the old one, so the root never keeps two
        // beasts for one player.
        if (m_beasts[playerIndex] != null)
        {
            Destroy(m_beasts[playerIndex]);
        }
        m_beasts[playerIndex] = Instantiate(championPrefab, m_beastRoots[playerIndex], false);
        // The search includes inactive children, so the animation events learn their side even
        // when they sit on a disabled child.
        BeastAnimationEvents events = m_beasts[playerIndex].GetComponentInChildren<BeastAnimationEvents>(true);
        if (events != null)
        {
            events.PlayerIndex = playerIndex;
        }
    }

    public GameObject GetBeast(int playerIndex)
    {
        return m_beasts[playerIndex];
    }

    public Transform GetBeastTransform(int playerIndex)
    {
        return m_beasts[playerIndex] == null ? null : m_beasts[playerIndex].transform;
    }

    public void Trigger(int playerIndex, BeastAnimation animation)
    {
        // The enum value's name is used as the Animator trigger name, so each value must match a
        // trigger in the controller.
        Trigger(playerIndex, animation.ToString());
    }

    public void Trigger(int playerIndex, string trigger)
    {
        Animator animator = GetAnimator(playerIndex);
        if (animator != null)
        {
            animator.SetTrigger(trigger);
        }
    }

    public void SetFloat(int playerIndex, string name, float value)
    {
        Animator animator = GetAnimator(playerIndex);
        if (animator != null)
        {
            animator.SetFloat(name, value);
        }
    }

    /// <summary>A stronger attack for more damage.</summary>
    public BeastAnimation GetAttackAnimation(float damage)
    {
        int level = 0;
        // Counts thresholds from the start of the array and stops at the first one not reached.
        // With levels 10, 20 and 30, damage 25 gives a count of 2.
        while (level < m_attackDamageLevels.Length && damage >= m_attackDamageLevels[level])
        {
            level++;
        }
        // The count is capped at the distance from Attack1 to Attack5, so the result never lies
        // past Attack5. A count of 2 gives the value two above Attack1.
        return BeastAnimation.Attack1 + Mathf.Min(level, BeastAnimation.Attack5 - BeastAnimation.Attack1);
    }

    private Animator GetAnimator(int playerIndex)
    {
        if (m_beasts[playerIndex] == null)
        {
            Logger.LogWarning("There is no beast for player " + playerIndex);
            return null;
        }
        return m_beasts[playerIndex].GetComponentInChildren<Animator>();
    }
}
