/*
 * Shows an error with a title and message, and calls an optional callback when the player closes
 * it.
 */
using UnityEngine;
using TMPro;

public class GenericErrorPopupInitData : PopupInitData
{
	public System.Action DismissedCallback;
	public string ErrorMessage;
	public string Title;

	public GenericErrorPopupInitData(string title, string error, System.Action callback)
	{
		Type = PopupType.GenericError;
		DismissedCallback = callback;
		ErrorMessage = error;
		Title = title;
	}
}

public class GenericErrorPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI m_errorMessage;
	[SerializeField]
	private TextMeshProUGUI m_title;

	private System.Action m_dismissedCallback;
	
	public override void Initialise(PopupInitData initData)
	{
		// initialise slide in
		base.Initialise(initData);

		GenericErrorPopupInitData genericData = (GenericErrorPopupInitData)initData;
		m_errorMessage.text = genericData.ErrorMessage;
		m_title.text = genericData.Title;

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
		// Marks the close as made by the player before Dismiss is called.
		m_userDismissed = true;

		// slide out
		Dismiss();
	}
}
