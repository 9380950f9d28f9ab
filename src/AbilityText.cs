/*
 * Shows one string at once on every TextMeshPro label in the serialized array, with a write-only
 * Text property.
 */
using UnityEngine;
using TMPro;

public class AbilityText : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI[] m_textComponents;
    public string Text
    {
        set
        {
            int size = m_textComponents.Length;
            for (int i = 0; i < size; i++)
            {
                m_textComponents[i].text = value;
            }
            
        }
    }
}
