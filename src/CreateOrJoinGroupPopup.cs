/*
 * Offers a choice to create a group, join one or cancel, and runs the matching action supplied by
 * the caller. Initialise copies the three actions from the init data. Each button handler invokes
 * its action and then closes through the base user-dismiss handler.
 */
using UnityEngine;
using System;

public class CreateOrJoinGroupInitData : PopupInitData
{
	public Action CreateAction;
	public Action JoinAction;
	public Action CancelAction;
	
	public CreateOrJoinGroupInitData(Action onCreate, Action onJoin, Action onCancel)
	{
		Type = PopupType.CreateOrJoinGroup;
		CreateAction = onCreate;
		JoinAction = onJoin;
		CancelAction = onCancel;
	}
}

public class CreateOrJoinGroupPopup : Popup
{
	private Action CreateAction;
	private Action JoinAction;
	private Action CancelAction;

	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);
		CreateOrJoinGroupInitData createOrJoinData = (CreateOrJoinGroupInitData)initData;
		CreateAction = createOrJoinData.CreateAction;
		JoinAction = createOrJoinData.JoinAction;
		CancelAction = createOrJoinData.CancelAction;
	}

	public void OnCreate()
	{
		// The actions are not null-checked, so all three must be supplied.
		CreateAction();
		UserDismissedButtonHandler();
	}

	public void OnJoin()
	{
		JoinAction();
		UserDismissedButtonHandler();
	}

	public void OnCancel()
	{
		CancelAction();
		UserDismissedButtonHandler();
	}
}
