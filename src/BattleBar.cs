using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar between the two players. Damage to player 0 lowers its position and damage to player 1 raises
/// it; a player whose side is pushed past the lose point is knocked out.
/// </summary>
public class BattleBar : MonoBehaviour
{
    public float LosePoint = 0.1f;

    [SerializeField] private GameObject m_centreObject;
    [SerializeField] private Image[] m_barImages;
    [SerializeField] private GameObject m_introObject;

    private float m_position = 0.5f;

    public event Action<float> OnPositionChanged;

    public float NormalisedPosition
    {
        get { return m_position; }
        set
        {
            float position = Mathf.Clamp01(value);
            float delta = position - m_position;
            m_position = position;
            // The left half of the bar fills with player 0's side, the right half with player 1's.
            m_barImages[0].fillAmount = m_position;
            m_barImages[1].fillAmount = 1f - m_position;
            if (OnPositionChanged != null)
            {
                OnPositionChanged(delta);
            }
        }
    }

    private void Start()
    {
        MessageSystem.Receive(Message.ResetPlayers, OnResetPlayers);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ResetPlayers, OnResetPlayers);
    }

    private void OnResetPlayers(object data)
    {
        NormalisedPosition = 0.5f;
    }

    public GameObject GetCentreObject()
    {
        return m_centreObject;
    }

    public Image[] GetBarImages()
    {
        return m_barImages;
    }

    public void SetIntroActive(bool active)
    {
        m_introObject.SetActive(active);
    }
}
