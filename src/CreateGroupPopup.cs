/*
 * Gathers a new group's name, country and privacy setting and passes them to a callback.
 * Initialise fills the location dropdown from GroupLocations, skipping its first entry, and hides
 * the create button. The button is shown only while the name field is non-empty. Creating strips
 * rich-text tags from the three texts before calling back, while cancelling calls back with three
 * empty strings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using System.Text.RegularExpressions;

public class CreateGroupPopupInitData : PopupInitData
{
	public Action<string, string, string> CreateGroupCallback;
	
	public CreateGroupPopupInitData(Action<string, string, string> callback)
	{
		Type = PopupType.CreateGroup;
		CreateGroupCallback = callback;
	}
}

public class CreateGroupPopup : Popup 
{
	[SerializeField]
	private TMP_InputField m_groupNameText;
	[SerializeField]
	private TextMeshProUGUI m_countryText;
	[SerializeField]
	private TextMeshProUGUI m_privacyText;
	[SerializeField]
	private TMP_Dropdown m_locationDropdown;
	[SerializeField]
	private Button m_createButton;

	private Action<string, string, string> m_createGroupCallback;

	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);

		CreateGroupPopupInitData createGroupData = (CreateGroupPopupInitData)initData;
		m_createGroupCallback = createGroupData.CreateGroupCallback;

		// populate the dropdown
		var listItems = GroupLocations.Locations.ToList();
		listItems.RemoveAt(0);	// remove default

		m_locationDropdown.AddOptions(listItems);

		// start off with the create button disabled
		m_createButton.gameObject.SetActive(false);
	}

	public void OnCancelPressed()
	{
		Utils.Play2DSound(m_buttonSound);
		
		// The callback gets three empty strings as its cancel signal, since there is no separate
		// cancel callback.
		m_createGroupCallback(string.Empty, string.Empty, string.Empty);
		UserDismissedButtonHandler();
	}

	public void OnGroupNameEntered()
	{
		m_createButton.gameObject.SetActive(!string.IsNullOrEmpty(m_groupNameText.text));
	}

	public void OnCreateGroup()
	{
		Utils.Play2DSound(m_buttonSound);

		// remove the TMP_Dropdown icon from the strings
		var tmpRegex = new Regex("\\<.*?\\>");

		// strip any tmp icons
		string countryString = tmpRegex.Replace(m_countryText.text, string.Empty);
		// The lazy pattern removes each tag from < to the nearest >, so the text between tags
		// survives; for example, "<sprite=1>France" becomes "France".
		string nameString = tmpRegex.Replace(m_groupNameText.text, string.Empty);
		string privacyString = tmpRegex.Replace(m_privacyText.text, string.Empty);

		// Arguments are passed in the order country, name, privacy.
		m_createGroupCallback(countryString, nameString, privacyString);
		m_userDismissed = true;
		Dismiss();
	}
}
