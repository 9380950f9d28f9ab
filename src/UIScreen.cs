/*
 * Base behaviour for one UI screen inside a UIState. On enter it starts every automatic ease-in
 * transition in its children. On exit it starts the automatic ease-out transitions and disables
 * every button. The owner polls CanExit each frame and destroys the screen once no child
 * transition is running. Navigation requests are forwarded to the injected controllers and are
 * dropped when those are unset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : MonoBehaviour
{
	public IScreenRequest ScreenControl;

	public IStateRequest StateControl;

	public AudioClip m_forwardButtonSound;

	public AudioClip m_backButtonSound;

	public AudioClip m_neutralButtonSound;

	public AudioClip m_negativeButtonSound;

	public virtual void OnScreenEnter()
	{
		Transition[] transitions = base.GetComponentsInChildren<Transition>();
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i].Action == Transition.Type.EaseIn)
			{
				if (transitions[i].Automatic)
				{
					transitions[i].Trigger();
				}
				else
				{
					// Manual ease-in transitions are only posed at their start, so they stay
					// hidden or offset until something calls Trigger on them.
					transitions[i].MoveToStart();
				}
			}
		}
	}

	public virtual void OnScreenExit()
	{
		Transition[] transitions = base.GetComponentsInChildren<Transition>();
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i].Action == Transition.Type.EaseOut && transitions[i].Automatic)
			{
				transitions[i].Trigger();
			}
		}
		// Passing true includes buttons on inactive objects, so no button on a leaving screen can
		// fire a second request.
		Button[] buttons = base.GetComponentsInChildren<Button>(true);
		foreach (Button button in buttons)
		{
			button.interactable = false;
		}
	}

	public virtual bool CanExit()
	{
		// Any running transition counts, whether it eases in or out and whether it is automatic or
		// manual.
		Transition[] transitions = base.GetComponentsInChildren<Transition>();
		bool result = true;
		for (int i = 0; i < transitions.Length; i++)
		{
			if (transitions[i].Running)
			{
				result = false;
			}
		}
		return result;
	}

	public virtual void RequestScreenChange(string screenName)
	{
		if (this.ScreenControl != null)
		{
			this.ScreenControl.RequestScreenChange(screenName);
		}
	}

	public virtual void RequestScreenBack()
	{
		if (this.ScreenControl != null)
		{
			// The back sound plays only when a controller exists to handle the request.
			this.PlayBackSound();
			this.ScreenControl.RequestScreenBack();
		}
	}

	public virtual void RequestStateChange(string stateName)
	{
		if (this.StateControl != null)
		{
			this.StateControl.RequestStateChange(stateName);
		}
	}

	public void PlayForwardSound()
	{
		if (this.m_forwardButtonSound != null)
		{
			Utils.Play2DSound(this.m_forwardButtonSound, false);
		}
	}

	public void PlayBackSound()
	{
		if (this.m_backButtonSound != null)
		{
			Utils.Play2DSound(this.m_backButtonSound, false);
		}
	}

	public void PlayNeutralButtonSound()
	{
		if (this.m_neutralButtonSound != null)
		{
			Utils.Play2DSound(this.m_neutralButtonSound, false);
		}
	}

	public void PlayNegativeButtonSound()
	{
		if (this.m_negativeButtonSound != null)
		{
			Utils.Play2DSound(this.m_negativeButtonSound, false);
		}
	}
}
