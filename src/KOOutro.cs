/*
 * Screen shown after a knockout. On entry it stops the bullet-time sound and plays the KO sound,
 * plus a crowd win or lose sound. After m_screenDelay seconds it moves to "WinOutro" or
 * "LoseOutro". Both choices test whether the winning player's index is 1, and stopping coroutines
 * on exit keeps a screen left early from changing screens later.
 */
using System.Collections;
using UnityEngine;

public class KOOutro : UIScreen
{
    #region Serialized and public variables

    /// <summary>
    /// Seconds to wait before leaving the screen.
    /// </summary>
    [SerializeField]
    float m_screenDelay = 3f;

    #endregion Serialized and public variables

    #region UI screen implementation

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        StartCoroutine(MoveToNextScreen());

        MessageSystem.Send(Message.SFX_StopBulletTime);
        MessageSystem.Send(Message.SFX_KO);

        // A winning player index of 1 selects the win branch, both here and in MoveToNextScreen.
        if (GameData.Instance.WinningPlayer.m_playerIndex == 1)
        {
            MessageSystem.Send(Message.SFX_StartCrowdWin);
            Logger.Log("Sending SFX crowd win message");
        }
        else
        {
            MessageSystem.Send(Message.SFX_StartCrowdLose);
            Logger.Log("Sending SFX crowd lose message");

        }
    }

    public override void OnScreenExit()
    {
        StopAllCoroutines();
        base.OnScreenExit();
    }

    #endregion UI screen implementation

    #region Private functions

    private IEnumerator MoveToNextScreen()
    {
        // Waits in scaled game time, then picks the next screen using the same index test as
        // OnScreenEnter.
        yield return new WaitForSeconds(m_screenDelay);

        
        if (GameData.Instance.WinningPlayer.m_playerIndex == 1)
        {
            ScreenControl.RequestScreenChange("WinOutro");
        }
        else
        {
            ScreenControl.RequestScreenChange("LoseOutro");
        }
    }

    #endregion Private functions
}
