/*
 * Ends a match whose opponent has left. On entry it triggers the win/lose camera and stops the
 * bullet-time audio. After m_screenDelay seconds it requests WinResults, unless leaving the screen
 * has already stopped that coroutine.
 */
using UnityEngine;
using System.Collections;

public class OpponentDisconnected : UIScreen
{
    [SerializeField]
    private float m_screenDelay;
    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        StartCoroutine(MoveToNextScreen());

        MessageSystem.Send(Message.TriggerWinLoseCam);

        MessageSystem.Send(Message.SFX_StopBulletTime);
    }

    public override void OnScreenExit()
    {
        StopAllCoroutines();
        base.OnScreenExit();
    }

    IEnumerator MoveToNextScreen()
    {
        yield return new WaitForSeconds(m_screenDelay);

        ScreenControl.RequestScreenChange("WinResults");
    }

}
