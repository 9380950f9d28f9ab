/*
 * Plays the defeat sequence when the screen opens. It hides the gameplay UI and swaps bullet-time
 * audio for the lose sounds. A coroutine then triggers the win/lose camera, eases out and hides
 * the lose objects, and finally requests the LoseResults screen.
 */
using UnityEngine;
using System.Collections;

public class LoseOutro : UIScreen
{
	[SerializeField]
	private GameObject m_youLoseObjects;
	
    [SerializeField]
	private float m_initialDelay;
	
    [SerializeField]
	private float m_loseDelay;
	
    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
		
        StartCoroutine(MoveToNextScreen());
		
        MessageSystem.Send(Message.HideGameplayUI);
        MessageSystem.Send(Message.SFX_StopBulletTime);
		MessageSystem.Send(Message.SFX_YouLose);
		MessageSystem.Send(Message.SFX_StartCrowdLose);
    }
	
	public override void OnScreenExit()
	{
		// Stops the pending sequence, so leaving the screen early never fires a late LoseResults
		// request.
		StopAllCoroutines();
		base.OnScreenExit();
	}
	
	private IEnumerator MoveToNextScreen()
	{
		MessageSystem.Send(Message.TriggerWinLoseCam);
		
		yield return new WaitForSeconds(m_initialDelay);
		
		Utils.TriggerNonAutoTransitions(m_youLoseObjects, Transition.Type.EaseOut);
		
		// Gives the ease-out half a second before the objects are deactivated.
		yield return new WaitForSeconds(0.5f);
		m_youLoseObjects.SetActive(false);
		yield return new WaitForSeconds(m_loseDelay);
		
		ScreenControl.RequestScreenChange("LoseResults");
	}
}
