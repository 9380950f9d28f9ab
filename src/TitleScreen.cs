/// <summary>
/// The front end's hub, with the whole frame shown and the menu music playing; its buttons lead to the
/// modes, the collection, the profile, groups, credits and summons.
/// </summary>
public class TitleScreen : UIScreen
{
    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        MessageSystem.Send(Message.ShowFELogo, true);
        MessageSystem.Send(Message.ShowFENewsTicker, true);
        MessageSystem.Send(Message.ShowFETitleBar, true);
        MessageSystem.Send(Message.ShowFELeftSocialButtons, true);
        MessageSystem.Send(Message.ShowFERightSocialButtons, true);
        MessageSystem.Send(Message.ShowFEGroupSocialButtons, true);
        MessageSystem.Send(Message.ShowFEBackground, true);
        MessageSystem.Send(Message.ShowTitleBarButtons, true);
        MenuMusic.Instance.StartPlaying();
    }
}
