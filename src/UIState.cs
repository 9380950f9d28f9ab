/*
 * Hosts one screen at a time, loaded by name from the Resources folder "Screens" and parented
 * under this object. ChangeScreen exits the current screen first, so its ease-out plays while the
 * next prefab loads. Exited screens wait in a list until Update sees their transitions finish and
 * destroys them. A stack of screen names drives Back. OnStateEnter must run before any other call,
 * because it creates both collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIState : MonoBehaviour, IScreenRequest
{
	public string FirstScreen;

	/// <summary>
	/// Screens already exited but still animating out; CanExit for the state is true only when this
	/// is empty.
	/// </summary>
	private List<UIScreen> m_shuttingDownScreens;

	private UIScreen m_currentScreen;

	/// <summary>
	/// Names of entered screens, newest on top; a name is pushed only when its prefab loaded.
	/// </summary>
	private Stack m_screenHistory;

	public IStateRequest StateControl;

	public virtual void OnStateEnter()
	{
		this.m_shuttingDownScreens = new List<UIScreen>();
		this.m_screenHistory = new Stack();
		base.StartCoroutine(this.ChangeScreen(this.FirstScreen));
	}

	public virtual void OnStateExit()
	{
		// A null name only exits and queues the current screen, with nothing loaded after it.
		base.StartCoroutine(this.ChangeScreen(null));
	}

	public string GetCurrentScreenName()
	{
		return this.m_currentScreen.name;
	}

	private void Update()
	{
		if (this.m_shuttingDownScreens != null && this.m_shuttingDownScreens.Count > 0)
		{
			// Ready screens are gathered first and removed afterwards, so the list is not changed
			// while it is being indexed.
			List<UIScreen> exitableScreens = new List<UIScreen>();
			for (int i = 0; i < this.m_shuttingDownScreens.Count; i++)
			{
				if (this.m_shuttingDownScreens[i].CanExit())
				{
					exitableScreens.Add(this.m_shuttingDownScreens[i]);
				}
			}
			for (int j = 0; j < exitableScreens.Count; j++)
			{
				this.m_shuttingDownScreens.Remove(exitableScreens[j]);
				UnityEngine.Object.Destroy(exitableScreens[j].gameObject);
			}
			exitableScreens.Clear();
		}
	}

	public void RequestScreenChange(string newScreen)
	{
		base.StartCoroutine(this.ChangeScreen(newScreen));
	}

	public void RequestScreenBack()
	{
		this.Back();
	}

	public virtual bool CanExit()
	{
		return this.m_shuttingDownScreens.Count == 0;
	}

	protected IEnumerator ChangeScreen(string newScreenName)
	{
		GameObject requestedScreen = null;
		if (this.m_currentScreen != null)
		{
			this.m_currentScreen.OnScreenExit();
			this.m_shuttingDownScreens.Add(this.m_currentScreen);
		}
		if (!string.IsNullOrEmpty(newScreenName))
		{
			// The load starts only after the ResourceLoader lock is acquired, and the lock is
			// released straight after the request is issued.
			yield return ResourceLoader.Instance.Lock();
			ResourceRequest asyncOp = Resources.LoadAsync(string.Format("Screens/{0}", newScreenName));
			ResourceLoader.Instance.Unlock();
			if (asyncOp != null)
			{
				requestedScreen = (asyncOp.asset as GameObject);
			}
			if (requestedScreen != null)
			{
				GameObject screenObject = UnityEngine.Object.Instantiate<GameObject>(requestedScreen);
				// Passing false keeps the prefab's local layout instead of preserving its world
				// placement.
				screenObject.transform.SetParent(base.transform, false);
				// Renaming drops the "(Clone)" suffix, so GetCurrentScreenName returns the
				// requested name.
				screenObject.name = newScreenName;
				this.m_currentScreen = screenObject.GetComponent<UIScreen>();
				if (this.m_currentScreen != null)
				{
					this.m_currentScreen.ScreenControl = this;
					this.m_currentScreen.StateControl = this.StateControl;
					this.m_currentScreen.OnScreenEnter();
				}
				// The name is pushed even when the UIScreen component is missing, so Back still
				// counts that entry.
				this.m_screenHistory.Push(newScreenName);
				if (this.m_currentScreen == null)
				{
					Logger.LogWarning("Failed to instantiate the screen properly. Something was made, but it has no UIScreen component");
				}
			}
			else
			{
				Logger.LogWarning(string.Format("Failed to load prefab for screen [{0}]", newScreenName));
			}
		}
	}

	public void Back()
	{
		// The first pop discards the current screen and the second gets the previous one.
		// ChangeScreen then pushes that name again. With fewer than two entries there is no
		// previous screen, so the current one stays.
		if (this.m_screenHistory.Count < 2)
		{
			return;
		}
		this.m_screenHistory.Pop();
		// Example: history A, B, C with C on top pops C, then B. ChangeScreen(B) pushes B again,
		// leaving A, B.
		string newScreen = this.m_screenHistory.Pop() as string;
		base.StartCoroutine(this.ChangeScreen(newScreen));
	}
}
