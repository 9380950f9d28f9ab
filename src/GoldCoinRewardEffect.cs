/*
 * Animates a stream of coin objects from this object toward a target. While Running is true,
 * Update spawns coins at a fixed interval. Every frame, each coin in flight moves along a straight
 * line according to its own elapsed time and is destroyed on arrival. Callers set the target and
 * the optional graphics before running, then turn Running off and poll HasFinished.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coins that fly from this object to a target while Running. The receiving graphic shows while coins
/// are in flight and the finished graphic once the last one has arrived.
/// </summary>
public class GoldCoinRewardEffect : MonoBehaviour
{
    [SerializeField] private GameObject m_coinPrefab;
    [SerializeField] private float m_emitInterval = 0.05f;
    [SerializeField] private float m_flightTime = 0.5f;

    private Transform m_target;
    private GameObject m_receivingGraphic;
    private GameObject m_finishedGraphic;
    private readonly List<Transform> m_coins = new List<Transform>();
    private readonly List<float> m_coinTimes = new List<float>();
    /// <summary>
    /// Starts at zero, so the first coin appears on the first running frame.
    /// </summary>
    private float m_nextEmit;
    private bool m_hasRun;

    public bool Running { get; set; }

    public void SetTarget(Transform target)
    {
        m_target = target;
    }

    public void SetReceivingGraphic(GameObject graphic)
    {
        m_receivingGraphic = graphic;
    }

    public void SetFinishedGraphic(GameObject graphic)
    {
        m_finishedGraphic = graphic;
    }

    public bool HasFinished()
    {
        return !Running && m_coins.Count == 0;
    }

    private void Update()
    {
        if (Running)
        {
            m_hasRun = true;
            m_nextEmit -= Time.deltaTime;
            if (m_nextEmit <= 0f)
            {
                // Adding the interval keeps the spacing even. After a long frame the value stays
                // negative, and one coin per frame is emitted until it catches up.
                m_nextEmit += m_emitInterval;
                m_coins.Add(Instantiate(m_coinPrefab, transform, false).transform);
                m_coinTimes.Add(0f);
            }
        }
        for (int i = m_coins.Count - 1; i >= 0; i--)
        {
            m_coinTimes[i] += Time.deltaTime;
            float t = m_coinTimes[i] / m_flightTime;
            // With a flight time of 0.5, a coin 0.25 s old sits halfway between this object and
            // the target's current position.
            m_coins[i].position = Vector3.Lerp(transform.position, m_target.position, t);
            if (t >= 1f)
            {
                Destroy(m_coins[i].gameObject);
                m_coins.RemoveAt(i);
                m_coinTimes.RemoveAt(i);
            }
        }
        Utils.SafeSetActive(m_receivingGraphic, m_coins.Count > 0);
        Utils.SafeSetActive(m_finishedGraphic, m_hasRun && HasFinished());
    }
}
