/*
 * Carries an accept and a reject callback from the caller, through the init data, into the popup
 * that asks an anonymous player to sign in for groups; each button dismisses the popup and then
 * runs its own callback.
 */
using System;
using UnityEngine;

public class GroupAuthenticatePopupInitData : PopupInitData
{
	public Action AcceptCallback;
	public Action RejectCallback;

	public GroupAuthenticatePopupInitData(Action onAccept, Action onReject)
	{
		Type = PopupType.GroupAuthenticate;
		AcceptCallback = onAccept;
		RejectCallback = onReject;
	}
}

/// <summary>
/// Tells an anonymous player that groups need a sign-in, and answers whether they will sign in.
/// </summary>
public class GroupAuthenticatePopup : Popup
{
	private Action m_acceptCallback;
	private Action m_rejectCallback;

	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);
		// The cast throws InvalidCastException if the popup is given init data of another type.
		GroupAuthenticatePopupInitData data = (GroupAuthenticatePopupInitData)initData;
		m_acceptCallback = data.AcceptCallback;
		m_rejectCallback = data.RejectCallback;
	}

	public void OnAccept()
	{
		UserDismissedButtonHandler();
		m_acceptCallback();
	}

	public void OnReject()
	{
		UserDismissedButtonHandler();
		m_rejectCallback();
	}
}
