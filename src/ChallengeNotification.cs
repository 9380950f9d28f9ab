/*
 * Drives one challenge entry in a notification list. It shows an accept button, or a cancel button
 * when the challenge belongs to the local player. On a press it swaps that button for a spinner
 * and passes itself to OnSelected or OnCancelled. Reset, which Awake also runs, hides the spinner
 * and re-applies the button choice for the current owner flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ChallengeNotification : GroupNotification
{
	[SerializeField] private Button m_acceptButton;
	[SerializeField] private Button m_cancelButton;
	[SerializeField] private GameObject m_spinner;

	public ulong NetworkID;
	public Action<ChallengeNotification> OnSelected;
	public Action<ChallengeNotification> OnCancelled;
	public PlayerTrackRecord RecordedTrack;

	private bool m_ownedByLocalPlayer;
	
	private void Awake()
	{
		Reset();
	}
	
	public void Reset()
	{
		m_spinner.SetActive(false);
		SetButtonStates();
		m_acceptButton.interactable = true;
		m_cancelButton.interactable = true;
	}
	
	public void DisableAcceptButton()
	{
		m_acceptButton.interactable = false;
		// GetComponentsInChildren also returns an Image on the button object itself, so the button
		// background is greyed along with its child images.
		Image[] imageArray = m_acceptButton.gameObject.GetComponentsInChildren<Image>();
		foreach(Image image in imageArray)
		{
			image.color = Color.grey;
		}
	}

	public void SetOwnedByLocalPlayer( bool ownedByLocalPlayer )
	{
		m_ownedByLocalPlayer = ownedByLocalPlayer;
		SetButtonStates();
	}

	private void SetButtonStates()
	{
		m_acceptButton.gameObject.SetActive(!m_ownedByLocalPlayer);
		m_cancelButton.gameObject.SetActive(m_ownedByLocalPlayer);
	}

	public void OnAcceptPressed()
	{
		m_acceptButton.interactable = false;
		m_acceptButton.gameObject.SetActive(false);
		m_spinner.SetActive(true);
		OnSelected(this);
	}

	public void OnCancelPressed()
	{
		m_cancelButton.interactable = false;
		m_cancelButton.gameObject.SetActive(false);
		m_spinner.SetActive(true);
		OnCancelled(this);
	}
}
