using System;
using UnityEngine;

public class LoginInitData : PopupInitData
{
	public Action<OnlineSystem.AuthenticationMethod> SelectionCallback;

	public LoginInitData(Action<OnlineSystem.AuthenticationMethod> callback)
	{
		Type = PopupType.Login;
		SelectionCallback = callback;
	}
}

/// <summary>
/// Offers the ways to sign in (Game Center, Facebook, or staying anonymous) and answers with the choice.
/// </summary>
public class LoginPopup : Popup
{
	private Action<OnlineSystem.AuthenticationMethod> m_selectionCallback;

	public override void Initialise(PopupInitData initData)
	{
		// initialise slide in
		base.Initialise(initData);
		m_selectionCallback = ((LoginInitData)initData).SelectionCallback;
	}

	/// <summary>
	/// The buttons pass an OnlineSystem.AuthenticationMethod as an int, as the inspector can't pass an enum.
	/// </summary>
	public void OnMethodSelected(int method)
	{
		Utils.Play2DSound(m_buttonSound);

		if (m_selectionCallback != null)
		{
			m_selectionCallback((OnlineSystem.AuthenticationMethod)method);
		}

		DisableAllButtons();
		m_userDismissed = true;
		Dismiss();
	}
}
