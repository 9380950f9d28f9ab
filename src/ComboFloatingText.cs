/*
 * Drives a floating combo number that moves at a constant velocity and fades its labels each
 * frame. StartDestructCountdown resets alpha to full, then hands the object to ObjectPool.Remove
 * after LifeTime seconds.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class ComboFloatingText : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI[] m_numbers;
    [SerializeField] TextMeshProUGUI[] m_others;
    public Vector3 Velocity;
    public float AlphaFadeSpeed; 
    public float LifeTime;

    public void SetNumber(int number)
    {
        for (int i = 0; i < m_numbers.Length; i++)
        {
            m_numbers[i].text = number.ToString();
        }
    }

    /// <summary>
    /// Alpha is set back to 1 because Update may already have faded these labels.
    /// </summary>
    public void StartDestructCountdown()
    {
        for (int i = 0; i < m_numbers.Length; i++)
        {
            Color temp = m_numbers[i].color;
            temp.a = 1;
            m_numbers[i].color = temp;
        }
        for (int i = 0; i < m_others.Length; i++)
        {
            Color temp = m_others[i].color;
            temp.a = 1;
            m_others[i].color = temp;
        }
        StartCoroutine(SelfDestruct(LifeTime));
    }

    private IEnumerator SelfDestruct(float lifeTime)
    {
        yield return new WaitForSeconds(lifeTime);
        ObjectPool.Remove(gameObject);
    }

    private void Update()
    {
        // Translate works in local space, scaled by frame time so speed does not depend on frame
        // rate.
        transform.Translate(Velocity * Time.deltaTime);
        for (int i = 0; i < m_numbers.Length; i++)
        {
            LerpColour(m_numbers[i]);
        }
        for (int i = 0; i < m_others.Length; i++)
        {
            LerpColour(m_others[i]);
        }
    }

    private void LerpColour(TextMeshProUGUI textMesh)
    {
        Color temp = textMesh.color;
        // This gives exponential decay toward zero: with AlphaFadeSpeed 3 at 60 fps, the factor is
        // about 0.05, so alpha goes 1 to 0.95 in one frame.
        temp.a = Mathf.Lerp(temp.a, 0.0f, Time.deltaTime * AlphaFadeSpeed);
        textMesh.color = temp;
    }
}
