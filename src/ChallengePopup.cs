/*
 * Collects a challenge message from the player and hands it to callbacks supplied by the caller.
 * Initialise copies the confirm and cancel callbacks from the init data. Each button handler plays
 * the click sound, disables the buttons, runs its callback and then closes the popup as
 * user-dismissed.
 */
using UnityEngine;
using TMPro;

public class ChallengePopupInitData : PopupInitData
{
	public System.Action<string> ConfirmCallback;
	public System.Action CancelCallback;

	public ChallengePopupInitData(System.Action<string> onConfirm, System.Action onCancel)
	{
		Type = PopupType.Challenge;
		ConfirmCallback = onConfirm;
		CancelCallback = onCancel;
	}
}

public class ChallengePopup : Popup 
{
	[SerializeField]
	private TMP_InputField m_inputField;
	[SerializeField]
	private string m_defaultText;

	private System.Action<string> m_confirmCallback;
	private System.Action m_cancelCallback;
	private string m_challengeText;
	
	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);
		ChallengePopupInitData challengeData = (ChallengePopupInitData)initData;
		m_confirmCallback = challengeData.ConfirmCallback;
		m_cancelCallback = challengeData.CancelCallback;
	}

	public void OnCancelPressed()
	{
		Utils.Play2DSound(m_buttonSound);
		DisableAllButtons();
		// Neither callback is null-checked, so both must be supplied when the init data is built.
		m_cancelCallback();
		m_userDismissed = true;
		Dismiss();
	}

	public void OnChallengePressed()
	{
		Utils.Play2DSound(m_buttonSound);
		DisableAllButtons();
		string challengeText = m_inputField.text;

		// A null or empty entry is replaced by m_defaultText, so the confirm callback gets that
		// text instead of an empty string.
		if(string.IsNullOrEmpty(challengeText))
		{
			challengeText = m_defaultText;
		}

		m_confirmCallback(challengeText);
		m_userDismissed = true;
		Dismiss();
	}
}
