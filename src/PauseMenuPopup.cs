using UnityEngine;

/// <summary>
/// Shows the pause menu and calls the choice the player makes; the retry button is hidden when there is no
/// retry.
/// </summary>
public class PauseMenuPopup : Popup
{
    [SerializeField] private GameObject m_retryButton;

    private PauseMenuPopupInitData m_data;

    public override void Initialise(PopupInitData initData)
    {
        base.Initialise(initData);
        m_data = (PauseMenuPopupInitData)initData;
        m_retryButton.SetActive(m_data.Retry != null);
    }

    public void OnQuit()
    {
        Choose(m_data.Quit);
    }

    public void OnRetry()
    {
        Choose(m_data.Retry);
    }

    public void OnCancel()
    {
        Choose(m_data.Cancel);
    }

    private void Choose(System.Action choice)
    {
        UserDismissedButtonHandler();
        choice();
    }
}
