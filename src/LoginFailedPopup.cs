using System;
using UnityEngine;

public class LoginFailedInitData : PopupInitData
{
	public Action<string> SelectionCallback;

	public LoginFailedInitData(Action<string> selectionCallback)
	{
		Type = PopupType.LoginFailed;
		SelectionCallback = selectionCallback;
	}
}

/// <summary>
/// Tells the player that signing in failed and answers with their choice: "retry" or "anonymous".
/// </summary>
public class LoginFailedPopup : Popup
{
	private Action<string> m_selectionCallback;

	public override void Initialise(PopupInitData initData)
	{
		// initialise slide in
		base.Initialise(initData);
		m_selectionCallback = ((LoginFailedInitData)initData).SelectionCallback;
	}

	public void OnSelected(string selection)
	{
		Utils.Play2DSound(m_buttonSound);

		if (m_selectionCallback != null)
		{
			m_selectionCallback(selection);
		}

		DisableAllButtons();
		m_userDismissed = true;
		Dismiss();
	}
}
