using System;
using TMPro;
using UnityEngine;

public class JoinGroupPopupInitData : PopupInitData
{
	public Action<string> GroupIDCallback;

	public JoinGroupPopupInitData(Action<string> groupID)
	{
		Type = PopupType.JoinGroup;
		GroupIDCallback = groupID;
	}
}

/// <summary>
/// Asks for the ID of the group to join; cancelling answers an empty ID.
/// </summary>
public class JoinGroupPopup : Popup
{
	[SerializeField]
	private TMP_InputField m_groupIDText;

	private Action<string> m_groupIDCallback;

	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);
		m_groupIDCallback = ((JoinGroupPopupInitData)initData).GroupIDCallback;
	}

	public void OnJoin()
	{
		UserDismissedButtonHandler();
		m_groupIDCallback(m_groupIDText.text.Trim());
	}

	public void OnCancel()
	{
		UserDismissedButtonHandler();
		m_groupIDCallback(string.Empty);
	}
}
