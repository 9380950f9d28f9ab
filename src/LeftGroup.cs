/*
 * Screen with an OK button that disables every listed button, plays the forward sound and returns
 * to "TitleScreen", so further presses are ignored during the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeftGroup : UIScreen
{
    #region Serialized and public variables

    [SerializeField]  Button[] m_buttons = null;

    #endregion Serialized and public variables


    public void OnOKSelected()
    {
        foreach (var b in m_buttons)
        {
            b.interactable = false;
        }
        PlayForwardSound();
        ScreenControl.RequestScreenChange("TitleScreen");
    }
}
