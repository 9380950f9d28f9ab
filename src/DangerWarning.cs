/*
 * Pulses the alpha of every child text, inactive ones included, with |sin(time × m_frequency)|,
 * repeating every π/m_frequency seconds, about 1.57 s at frequency 2.
 */
using UnityEngine;
using TMPro;

public class DangerWarning : MonoBehaviour
{
    [SerializeField]
    private float m_frequency;

	private TextMeshProUGUI[] m_elements;

	void Start ()
    {
		m_elements = GetComponentsInChildren<TextMeshProUGUI>(true);
	}
		
	void Update ()
    {
        float val = Time.time * m_frequency;
        val = Mathf.Abs(Mathf.Sin(val));

		for (int i = 0; i < m_elements.Length; i++)
		{
			Color currentColour = m_elements[i].color;
			currentColour.a = val;
			m_elements[i].color = currentColour;
		}
    }
}
