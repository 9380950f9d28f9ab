/*
 * Shows an information message with a title, and calls an optional callback when the player closes
 * it.
 */
using UnityEngine;
using TMPro;

public class GenericInfoPopupInitData : PopupInitData
{
	public System.Action DismissedCallback;
	public string Message;
	public string Title;

	public GenericInfoPopupInitData(string title, string message, System.Action callback)
	{
		Type = PopupType.GenericInfo;
		DismissedCallback = callback;
		Message = message;
		Title = title;
	}
}

public class GenericInfoPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI m_message;
	[SerializeField]
	private TextMeshProUGUI m_title;

	private System.Action m_dismissedCallback;
	
	public override void Initialise(PopupInitData initData)
	{
		// initialise slide in
		base.Initialise(initData);

		GenericInfoPopupInitData genericData = (GenericInfoPopupInitData)initData;
		// Either text label may be left unassigned on the prefab; a missing label is skipped
		// rather than dereferenced.
		if(m_message != null)
		{
			m_message.text = genericData.Message;
		}
		
		if(m_title != null)
		{
			m_title.text = genericData.Title;
		}
		
		// save the callback
		m_dismissedCallback = genericData.DismissedCallback;
	}

	public void OnDismissed()
	{
		Utils.Play2DSound(m_buttonSound);
		
		// call the callback
		if(m_dismissedCallback != null)
		{
			m_dismissedCallback();
		}
		
		// routine completed
		DisableAllButtons();
		m_userDismissed = true;
		
		// slide out
		Dismiss();
	}
}
