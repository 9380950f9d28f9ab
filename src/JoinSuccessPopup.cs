/// <summary>
/// Init data that opens the join success popup, which has no behaviour.
/// </summary>
public class JoinSuccessPopupInitData : PopupInitData
{
	public JoinSuccessPopupInitData()
	{
		Type = PopupType.JoinGroupSuccess;
	}
}

public class JoinSuccessPopup : Popup
{
}
