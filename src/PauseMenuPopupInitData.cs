using System;

/// <summary>
/// The pause menu: quit, retry (null where the mode can't retry) and cancel.
/// </summary>
public class PauseMenuPopupInitData : PopupInitData
{
    public Action Quit;
    public Action Retry;
    public Action Cancel;

    public PauseMenuPopupInitData(Action quit, Action retry, Action cancel)
    {
        Type = PopupType.PauseMenu;
        Quit = quit;
        Retry = retry;
        Cancel = cancel;
    }
}
