/*
 * Base screen for group options. On entry it hides the front-end social buttons and listens for
 * group data updates, which subclasses handle by overriding OnGroupDataUpdated; on exit it stops
 * listening. Leave and cancel disable every button before changing screens.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupOptionsBase : UIScreen 
{   
    [SerializeField] protected Button[] m_buttons;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        MessageSystem.Send(Message.ShowFEGroupSocialButtons, false);
        MessageSystem.Send(Message.ShowFELeftSocialButtons, false);
        MessageSystem.Send(Message.ShowFERightSocialButtons, false);

        MessageSystem.Receive(Message.GroupDataUpdated, OnGroupDataUpdated);
    }

    public override void OnScreenExit()
    {
        // Removes the handler registered in OnScreenEnter so it is not called after the screen has
        // left.
        MessageSystem.StopReceiving(Message.GroupDataUpdated, OnGroupDataUpdated);
        base.OnScreenExit();
    }

    public void OnLeaveGroupPressed()
    {
        foreach(Button b in m_buttons)
        {
            b.interactable = false;
        }
        PlayForwardSound();
        ScreenControl.RequestScreenChange("LeaveGroup");
    }

    public void OnCancelSelected()
    {
        foreach (Button b in m_buttons)
        {
            b.interactable = false;
        }

        PlayBackSound();
        ScreenControl.RequestScreenBack();
    }

    virtual public void OnGroupDataUpdated(object obj) { }
}
