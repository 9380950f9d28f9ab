/*
 * On entering, the win screen hides gameplay UI, sends win sound messages and starts a timed
 * sequence. The sequence triggers the win camera, eases out the win objects, hides them and
 * finally requests the WinResults screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WinOutro : UIScreen 
{
	[SerializeField] GameObject m_youWinObjects = null;
    [SerializeField] float m_initialDelay;
    [SerializeField] float m_victoryDelay;

	public override void OnScreenEnter()
	{
		base.OnScreenEnter();

        StartCoroutine(ExitSequence());

		MessageSystem.Send(Message.HideGameplayUI);
		MessageSystem.Send(Message.SFX_StopBulletTime);
		MessageSystem.Send(Message.SFX_YouWin);
		MessageSystem.Send(Message.SFX_StartCrowdWin);
	}

	public override void OnScreenExit()
	{
		// Stopping the sequence means an early exit cannot later force a change to WinResults.
		StopAllCoroutines();
		base.OnScreenExit();
	}

	IEnumerator ExitSequence()
	{	
		MessageSystem.Send(Message.TriggerWinLoseCam);
		
		yield return new WaitForSeconds(m_initialDelay);

		Utils.TriggerNonAutoTransitions(m_youWinObjects, Transition.Type.EaseOut);

		// The fixed half-second wait separates the ease-out trigger from hiding the objects.
		yield return new WaitForSeconds(0.5f);
		m_youWinObjects.SetActive(false);
		yield return new WaitForSeconds(m_victoryDelay);

        ScreenControl.RequestScreenChange("WinResults");
	}
}
