/*
 * Wraps a notification's text label so callers set it through Message, with EntityID carried
 * alongside.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GroupNotification : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI m_content;
	public string EntityID;

	public string Message
	{
		get { return m_content.text; }
		set { m_content.text = value; }
	}
}
