/*
 * Splits a slider into equal sections and shows each section whose threshold the slider value has
 * reached. The number of reached sections is kept as ComboLevel and broadcast whenever it rises.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboBar : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_sections;
    public int ComboLevel = 0;
    public int PlayerIndex = 0;

    public float NormalisedComboLevel { get { return (float)ComboLevel / m_sections.Length; } }

	[SerializeField]
	private Slider m_slider;
	
	void Start ()
	{
		// The slider is always taken from this object here, replacing any serialized reference.
		m_slider = GetComponent<Slider>();
        MessageSystem.Receive(Message.ResetPlayers, OnResetPlayers);
	}

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ResetPlayers, OnResetPlayers);
    }

    private void OnResetPlayers(object obj)
    {
        m_slider.value = 0;
        ComboLevel = 0;
    }

    public float SliderValue
	{
		get { return m_slider.value; }
		set { m_slider.value = value; }
	}

	void Update ()
	{
        int comboLevelCounter = 0;
		for (int i = 0; i < m_sections.Length; i++)
		{
			// Section i lights at (i+1)/count: with 4 sections and value 0.6, sections 0 and 1
			// show and the level is 2.
			float threshold = (i+1) / (float)m_sections.Length;
			m_sections[i].SetActive(m_slider.value >= threshold);
            if (m_slider.value >= threshold)
            {
                comboLevelCounter = i+1;
            }
		}

        // Only a rise is announced, once per frame with the highest level reached; drops,
        // including a reset to 0, pass silently.
        if (comboLevelCounter > ComboLevel)
        {
            MessageSystem.Send(Message.NewComboLevelAchieved, new MessagePayload.ComboLevelData(PlayerIndex, comboLevelCounter) );
        }

        ComboLevel = comboLevelCounter;
	}
}
