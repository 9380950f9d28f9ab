/*
 * Shows a lost-connection screen over the gameplay background and cleans up matchmaking on entry.
 * After m_displayTime seconds it returns to the FrontEnd state, and it hides the background again
 * on exit.
 */
using UnityEngine;
using System.Collections;

public class LostConnection : UIScreen
{
    [SerializeField]
    private float m_displayTime;


    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        MessageSystem.Send(Message.ShowGameplayBackground);

        Matchmaking.Instance.Cleanup();

        StartCoroutine(ExitScreen());
    }

    public override void OnScreenExit()
    {
        MessageSystem.Send(Message.HideGameplayBackground);

        base.OnScreenExit();
    }

    IEnumerator ExitScreen()
    {
        yield return new WaitForSeconds(m_displayTime);

        StateControl.RequestStateChange("FrontEnd");
    }
}
