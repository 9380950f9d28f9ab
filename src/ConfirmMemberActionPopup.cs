/*
 * Carries a group member, a title, a message and confirm and cancel callbacks into a popup. The
 * popup shows the two texts and, on a button press, dismisses itself and then calls the matching
 * callback, handing the stored member to the confirm one.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmMemberActionPopupInitData : PopupInitData
{
	public Action<Group.Member> ConfirmedCallback;
	public Action CancelledCallback;
	public string Title;
	public string Message;
	public Group.Member GroupMember;

	public ConfirmMemberActionPopupInitData(Group.Member member, Action<Group.Member> confirmCallback, Action cancelCallback, string title, string message)
	{
		ConfirmedCallback = confirmCallback;
		CancelledCallback = cancelCallback;
		Title = title;
		Message = message;
		GroupMember = member;
		Type = PopupType.ConfirmGroupMemberAction;
	}
}
public class ConfirmMemberActionPopup : Popup
{
	[SerializeField]
	TextMeshProUGUI m_titleText;
	[SerializeField]
	TextMeshProUGUI m_messageText;

	Action<Group.Member> m_confirmedCallback;
	Action m_cancelledCallback;
	Group.Member m_groupMember;

	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);
		// The direct cast throws InvalidCastException if any other PopupInitData subclass is
		// passed, so callers must build this popup's data with the class above.
		ConfirmMemberActionPopupInitData data = (ConfirmMemberActionPopupInitData)initData;

		m_confirmedCallback = data.ConfirmedCallback;
		m_cancelledCallback = data.CancelledCallback;
		m_groupMember = data.GroupMember;
		m_titleText.text = data.Title;
		m_messageText.text = data.Message;
	}

	public void OnConfirm()
	{
		UserDismissedButtonHandler();
		// Dismissal happens before the callback, so the callback runs with the popup already
		// closed.
		m_confirmedCallback(m_groupMember);
	}

	public void OnCancel()
	{
		UserDismissedButtonHandler();
		m_cancelledCallback();
	}
}
