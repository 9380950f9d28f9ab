/*
 * Init data and popup for a plain group-created confirmation with no extra content.
 */
using UnityEngine;
using System;

public class CreateSuccessPopupInitData : PopupInitData
{
	public CreateSuccessPopupInitData()
	{
		Type = PopupType.CreateGroupSuccess;

	}
}

public class CreateSuccessPopup : Popup
{
}
