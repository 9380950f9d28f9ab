/*
 * Lets the player edit their name, prefilled with the saved one and limited by the input field's
 * Name character validation.
 */
using UnityEngine;
using TMPro;

public class EnterNamePopupInitData : PopupInitData
{
	public EnterNamePopupInitData()
	{
		Type = PopupType.EnterName;
	}
}

public class EnterNamePopup : Popup
{
	[SerializeField]
	private TMP_InputField m_inputField;
	
	private InputValidator m_validator;
	
	public override void Initialise(PopupInitData initData)
	{
		// initialise slide in
		base.Initialise(initData);
		m_inputField.text = PlayerProgression.Name;
		m_inputField.characterValidation = TMP_InputField.CharacterValidation.Name;
	}

	public void OnNameEntryComplete()
	{
		string name = m_inputField.text;
		// The name is saved locally and sent to brainCloud only when it is non-empty and passes
		// Profanisaurus.CheckName. Otherwise the popup still closes and the previous name stays.
		if (!string.IsNullOrEmpty(name) && Profanisaurus.CheckName(name))
		{
			PlayerProgression.Name = name;
			PlayerProgression.HasSetName = true;

			//update the player's name on brainCloud's data structure 
			BrainCloudWrapper.GetBC().PlayerStateService.UpdatePlayerName(PlayerProgression.Name, null, null, null);
		}

		UserDismissedButtonHandler();
	}
}
