/*
 * Each frame copies the player's name into the top bar. When ContentManager exists, it also sets
 * the picture to the selected character's small picture, assigning it only when the sprite
 * differs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TopBarNameAndPicture : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_playerName = null;
	[SerializeField]
	private Image m_playerPicture = null;

	private void Update()
	{
		m_playerName.text = PlayerProgression.Name;
		if( ContentManager.Instance != null )
		{
			CharacterContent character = ContentManager.Instance.GetItem( PlayerProgression.SelectedCharacter ) as CharacterContent;
			if( character != null && m_playerPicture.sprite != character.SmallPicture )
			{
				m_playerPicture.sprite = character.SmallPicture; 
			}
		}
	}
}
