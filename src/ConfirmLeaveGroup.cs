/*
 * Confirmation screen for leaving the current group: confirming sends a leave request for the
 * current group's ID and moves to the LeftGroup screen on success or TitleScreen on failure, while
 * cancelling goes back one screen. Either choice first disables every button in m_buttons so no
 * second choice can be made.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmLeaveGroup : UIScreen
{
	[SerializeField]
	Button[] m_buttons;

	public void OnConfirmSelected()
	{
		PlayForwardSound();
		Logger.Log("Leave group confirmed");

		foreach (var button in m_buttons)
		{
			button.interactable = false;
		}

		GroupManager.Instance.LeaveGroup(GroupManager.Instance.CurrentGroup.GroupID,
											OnGroupLeaveSuccess,
											OnGroupLeaveFailure);

	}

	public void OnCancelSelected()
	{
		PlayBackSound();
		Logger.Log("Leave group cancelled");

		foreach (var button in m_buttons)
		{
			button.interactable = false;
		}

		ScreenControl.RequestScreenBack();
	}

	public void OnGroupLeaveSuccess()
	{
		Logger.Log("Group left successfully");
		ScreenControl.RequestScreenChange("LeftGroup");
	}

	public void OnGroupLeaveFailure(string error)
	{
		Logger.LogWarning("Failed to leave group:" + error);
		ScreenControl.RequestScreenChange("TitleScreen");
	}
}
