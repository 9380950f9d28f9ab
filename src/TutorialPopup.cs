/// <summary>
/// A tutorial page that TutorialManager shows: a popup that it starts without init data, closed by its
/// button (UserDismissedButtonHandler).
/// </summary>
public class TutorialPopup : Popup
{
    public void Initialise()
    {
        Initialise(new PopupInitData());
    }
}
