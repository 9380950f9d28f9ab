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
		
        // The coroutine runs on this screen, so the later StopAllCoroutines on exit cancels the
        // pending results change.
        StartCoroutine(MoveToNextScreen());
		
        MessageSystem.Send(Message.HideGameplayUI);
        MessageSystem.Send(Message.SFX_StopBulletTime);
		MessageSystem.Send(Message.SFX_YouLose);
		MessageSystem.Send(Message.SFX_StartCrowdLose);
    }
	
	public override void OnScreenExit()
	{
		// Stops the delayed move to results if the screen is left early, so no second screen
		// change fires.
		StopAllCoroutines();
		base.OnScreenExit();
	}
	
	private IEnumerator MoveToNextScreen()
	{
		MessageSystem.Send(Message.TriggerWinLoseCam);
		
		yield return new WaitForSeconds(m_initialDelay);
		
		// Plays the ease-out before deactivating; the objects are hidden at once rather than after
		// the transition.
		Utils.TriggerNonAutoTransitions(m_youLoseObjects, Transition.Type.EaseOut);
		
		m_youLoseObjects.SetActive(false);
		yield return new WaitForSeconds(m_loseDelay);
		
		ScreenControl.RequestScreenChange("LoseResults");
	}
}
