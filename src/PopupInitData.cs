/// <summary>
/// What a popup is shown with: sent as the payload of Message.ShowPopup, its Type chooses the popup.
/// The award fields are shown by the award popups.
/// </summary>
public class PopupInitData
{
    public PopupType Type;
    public int StarRating;
    public int PointsAwarded;
    public int Gold;
}
