/*
 * Screen that routes an authenticated player to their group. On entry, players signed in with Game
 * Center, Amazon or Facebook have their current group fetched. Other players get a popup asking
 * them to authenticate, and then a login choice. A player with no group is offered create or join,
 * and a player with a group has its data read before the screen moves to "GroupScreen". After a
 * create or join succeeds, the group data is read, a success popup is shown, and the move to
 * GroupScreen waits for AllPopupsComplete. Most failures go to "TitleScreen".
 */
using System;
using UnityEngine;

public class GroupStatusCheck : UIScreen
{
    #region Serialized and public variables

    /// <summary>
    /// Spinner object whose transitions are played in and out by ShowSpinner.
    /// </summary>
    [SerializeField] GameObject m_spinner = null;

    #endregion Serialized and public variables

    #region UI screen implementation

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        
        MessageSystem.Send(Message.ShowFELogo, false);

        // Resets the spinner's ease-in transitions to their start, so the first ShowSpinner call
        // plays from the beginning.
        Utils.MoveTransitionsToStartPoint(m_spinner, Transition.Type.EaseIn);

        // This screen shouldn't appear if the player isn't authed, but just in case..
        switch (PlayerProgression.AuthenticationMethod)
        {
            // Only these three methods count as authenticated here. Anonymous and any other method
            // fall to the default case.
            case OnlineSystem.AuthenticationMethod.GameCenter:
            case OnlineSystem.AuthenticationMethod.Amazon:
            case OnlineSystem.AuthenticationMethod.Facebook:
            {
                // Check if the player is in a group..
                ShowSpinner(true);
                GroupManager.Instance.GetCurrentPlayerGroup(OnGetCurrentGroupSuccess, OnGetCurrentGroupFail);
                break;
            }

            default:
                MessageSystem.Send(Message.ShowPopup, new GroupAuthenticatePopupInitData(OnAcceptedAuthentication, OnRejectedAuthentication));
                break;

        }
    }

    private void OnAcceptedAuthentication()
    {
        MessageSystem.Send(Message.ShowPopup, new LoginInitData(OnLoginSelection));
    }

    private void OnLoginSelection(OnlineSystem.AuthenticationMethod method)
    {
        // Choosing anonymous backs out to the previous screen instead of logging in.
        if (method != OnlineSystem.AuthenticationMethod.Anonymous)
        {
            OnlineSystem.Instance.LogIn(OnLoginSucceeded, OnLoginFailed, method);
        }
        else
        {
            ScreenControl.RequestScreenBack();
        }
    }

    private void OnRejectedAuthentication()
    {
        ScreenControl.RequestScreenBack();
    }

    public override void OnScreenExit()
    {
        base.OnScreenExit();
        // Stops any coroutines started on this component, so none outlive the screen.
        StopAllCoroutines();
    }

    #endregion UI screen implementation

    #region Private functions

    private void ShowSpinner(bool show)
    {
        Utils.TriggerNonAutoTransitions(m_spinner, show ? Transition.Type.EaseIn : Transition.Type.EaseOut);
    }

    private void OnLoginSucceeded(JSONObject json)
    {
        OnlineSystem.Instance.UpdatePlayerData();
        Logger.Log("Successfully authed");
        // The same group check as on entry, now run after a successful login.
        GroupManager.Instance.GetCurrentPlayerGroup(OnGetCurrentGroupSuccess, OnGetCurrentGroupFail);
    }

    private void OnLoginFailed(int status, string error)
    {
        Logger.Log("Failed to log in - show an error dialog");
        ScreenControl.RequestScreenBack();

    }

    private void OnCreateGroup()
    {
        MessageSystem.Send(Message.ShowPopup, new CreateGroupPopupInitData(CreateGroup));
    }

    private void OnJoinGroup()
    {
        MessageSystem.Send(Message.ShowPopup, new JoinGroupPopupInitData(JoinGroup));
    }

    private void CreateGroup(string area, string groupName, string privacy)
    {
        ShowSpinner(true);
        Logger.Log(string.Format("Creating group [{0}], area [{1}], privacy [{2}]", groupName, area, privacy));
        // A cancelled popup can pass empty values, and any empty value returns to the title
        // screen.
        if (!string.IsNullOrEmpty(area) && !string.IsNullOrEmpty(groupName) && !string.IsNullOrEmpty(privacy))
        {
            GroupManager.Instance.CreateNewGroup(area, groupName, privacy, (Group newGroup) =>
            {
                // Re-reads the newly created group by its ID before reporting success.
                GroupManager.Instance.ReadGroupData(newGroup.GroupID, OnGroupCreateSuccess, OnGroupCreateFailure, true);
            }, OnGroupCreateFailure);
        }
        else
        {
            ScreenControl.RequestScreenChange("TitleScreen");
        }
    }

    private void OnGroupCreateSuccess(Group newGroup)
    {
        ShowSpinner(false);
        Logger.Log("Group created!");
        // Subscribes before showing the popup. OnPopupsComplete unsubscribes itself, so the
        // handler runs only once.
        MessageSystem.Receive(Message.AllPopupsComplete, OnPopupsComplete);
        MessageSystem.Send(Message.ShowPopup, new CreateSuccessPopupInitData());

    }

    private void OnGroupCreateFailure(string error)
    {
        ShowSpinner(false);
        Logger.LogWarning("Group create failed: " + error);
        ScreenControl.RequestScreenChange("TitleScreen");
    }

    private void OnPopupsComplete(object obj)
    {
        // Unsubscribing here stops popups shown later from triggering another screen change.
        MessageSystem.StopReceiving(Message.AllPopupsComplete, OnPopupsComplete);
        RequestScreenChange("GroupScreen");
    }

    private void JoinGroup(string groupID)
    {
        if (!string.IsNullOrEmpty(groupID))
        {
            ShowSpinner(true);
            Logger.Log("Group selected, ID is:" + groupID);
            // The ID is captured for the join callback, which reads the group data once the join
            // succeeds.
            var groupIDCap = groupID;
            GroupManager.Instance.JoinGroup(groupID, () => { GroupManager.Instance.ReadGroupData(groupIDCap, OnGroupJoinSuccess, OnGroupJoinFailure, true); }, OnGroupJoinFailure);
        }
        else
        {
            RequestScreenChange("TitleScreen");
        }
    }

    private void OnGroupJoinSuccess(Group newGroup)
    {
        ShowSpinner(false);
        Logger.Log("Group joined!");
        MessageSystem.Receive(Message.AllPopupsComplete, OnPopupsComplete);
        MessageSystem.Send(Message.ShowPopup, new JoinSuccessPopupInitData());
    }

    private void OnGroupJoinFailure(string error)
    {
        ShowSpinner(false);
        Logger.LogWarning("Group join failed: " + error);
        ScreenControl.RequestScreenChange("TitleScreen");
    }

    private void OnGetCurrentGroupSuccess(Group currentGroup)
    {
        // A null group means the player belongs to no group.
        if (currentGroup == null)
        {
            ShowSpinner(false);
            // The third callback handles the player declining both options, and returns to the
            // previous screen.
            MessageSystem.Send(Message.ShowPopup, new CreateOrJoinGroupInitData(OnCreateGroup, OnJoinGroup, () => { ScreenControl.RequestScreenBack(); } ));
        }
        else
        {
            // The group is known but its full data still has to be loaded before GroupScreen is
            // shown.
            GroupManager.Instance.ReadGroupData(currentGroup.GroupID, OnGroupReadDataSuccess, OnGroupReadDataFailure, true);
        }
    }

    private void OnGetCurrentGroupFail(string error)
    {
        ShowSpinner(false);
        Logger.LogWarning("Get current group failed: " + error);
        RequestScreenChange("TitleScreen");
    }

    private void OnGroupReadDataSuccess(Group group)
    {
        ShowSpinner(false);
        RequestScreenChange("GroupScreen");
    }

    private void OnGroupReadDataFailure(string error)
    {
        Logger.LogWarning("Group data read failed: " + error);
        RequestScreenChange("TitleScreen");
    }

    #endregion Private functions
}
