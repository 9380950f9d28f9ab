/*
 * Sets the top bar's texts directly or animates the disc count. Both disc animations run the same
 * coroutine. The old count shows at once and the new one after m_discAnimationTime. On an
 * increase, the given disc object travels to the bar's disc icon in between.
 */
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The online player's bar: discs, level, wins and coins. A disc won flies from the popup to the bar
/// before the count goes up; a disc lost goes after a pause.
/// </summary>
public class MultiplayerTopBar : MonoBehaviour
{
    [SerializeField] private GameObject m_discs;
    [SerializeField] private TextMeshProUGUI m_numDiscs;
    [SerializeField] private TextMeshProUGUI m_level;
    [SerializeField] private TextMeshProUGUI m_numberOfWins;
    [SerializeField] private TextMeshProUGUI m_coins;
    [SerializeField] private float m_discAnimationTime = 0.5f;

    public void ShowDiscs(bool show)
    {
        m_discs.SetActive(show);
    }

    public void SetNumDiscs(int numDiscs)
    {
        m_numDiscs.text = numDiscs.ToString();
    }

    public void SetLevel(int level)
    {
        m_level.text = level.ToString();
    }

    public void SetNumberOfWins(int numWins)
    {
        m_numberOfWins.text = numWins.ToString();
    }

    public void SetCoins(int coins)
    {
        m_coins.text = coins.ToString();
    }

    public void StartDiscDecreaseAnimation(int from, int to)
    {
        // No disc is passed, so nothing moves and the count changes after the wait.
        StartCoroutine(AnimateDiscs(from, to, null));
    }

    public void StartDiscIncreaseAnimation(int from, int to, GameObject disc)
    {
        StartCoroutine(AnimateDiscs(from, to, disc));
    }

    private IEnumerator AnimateDiscs(int from, int to, GameObject disc)
    {
        SetNumDiscs(from);
        Vector3 start = disc != null ? disc.transform.position : Vector3.zero;
        // Time.deltaTime follows the time scale, so a slowed game stretches the animation.
        for (float t = 0f; t < m_discAnimationTime; t += Time.deltaTime)
        {
            if (disc != null)
            {
                // The bar's position is read every frame, so the disc follows it if it moves. With
                // a time of 0.5, the disc is halfway after 0.25 s.
                disc.transform.position = Vector3.Lerp(start, m_discs.transform.position, t / m_discAnimationTime);
            }
            yield return null;
        }
        SetNumDiscs(to);
    }
}
