/*
 * Plays the draw outcome. On entry it hides the gameplay UI, stops bullet time and sends the draw
 * sounds. It then runs a timed sequence that triggers the win/lose camera, eases out the draw
 * objects, hides them and requests the DrawResults screen.
 */
using UnityEngine;
using System.Collections;

public class DrawOutro : UIScreen
{
    [SerializeField] private GameObject m_drawObjects;
    [SerializeField] private float m_initialDelay;
    [SerializeField] private float m_endDelay;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        StartCoroutine(MoveToNextScreen());

        MessageSystem.Send(Message.HideGameplayUI);

        //Stop bullet time here
        MessageSystem.Send(Message.SFX_StopBulletTime);

        MessageSystem.Send(Message.SFX_Draw);
        MessageSystem.Send(Message.SFX_StartCrowdDraw);
    }

    public override void OnScreenExit()
    {
        // Stopping the sequence means leaving early skips the pending screen change.
        StopAllCoroutines();
        base.OnScreenExit();
    }

	private IEnumerator MoveToNextScreen()
	{
        MessageSystem.Send(Message.TriggerWinLoseCam);

		yield return new WaitForSeconds(m_initialDelay);
        Utils.TriggerNonAutoTransitions(m_drawObjects, Transition.Type.EaseOut);
        // The half-second pause lets the ease-out play before the objects are hidden.
        yield return new WaitForSeconds(0.5f);
        m_drawObjects.SetActive (false);
		yield return new WaitForSeconds(m_endDelay);
        ScreenControl.RequestScreenChange ("DrawResults");
	}
}
