/*
 * Runs a summon menu with paid regular (slot 0) and ultra (slot 1) options and a free option that
 * is unlocked by a rewarded ad. Reset shows the costs against the player's gold and picks the
 * guaranteed-item panel from the player's level. A coroutine that runs once per second and each
 * SaveDataChanged message refresh the cooldown state of the free regular summon. A paid press
 * deducts gold and raises OnSelection right away. A free press shows an ad, and only a finished ad
 * stamps the summon time and raises OnSelection. OnDestroy undoes the coroutine and the
 * subscription that Start sets up.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using TMPro;

public class SummonTypeChoice : MonoBehaviour
{
	public Action<string> OnSelection = null;

	[SerializeField]
	private TextMeshProUGUI[] m_timers = null;
	[SerializeField]
	private TextMeshProUGUI[] m_summonCost = null;
	[SerializeField]
	private GameObject[] m_freeButtons = null;
	[SerializeField]
	private GameObject[] m_timerButtons = null;
	[SerializeField]
	private GameObject[] m_unavailableButtons = null;
	[SerializeField]
	private Button[] m_summonButtons = null;
	[SerializeField]
	private string m_insufficientGoldTag = null;
	[SerializeField]
	private GameObject[] m_regularSummonGuaranteedItems = null;

	/// <summary>
	/// Holds the selection from OnFreeSummonTypePressed until the asynchronous ad result arrives in
	/// HandleShowResult.
	/// </summary>
	private string m_adSelection;

	private void Start()
	{
		Reset();
		StartCoroutine( UpdateFreeTimers() );
		MessageSystem.Receive(
			Message.SaveDataChanged,
			OnSaveDataChanged );
	}

	public void Reset()
	{
		// The loop is bounded by m_timers but indexes m_timerButtons, so m_timerButtons needs at
		// least as many entries.
		for( int i = 0; i < m_timers.Length; i++)
		{
			m_timerButtons[i].SetActive(false);
		}

		for( int i = 0; i < m_freeButtons.Length; i++)
		{
			m_freeButtons[i].SetActive(false);
		}

		for( int i = 0; i < m_unavailableButtons.Length; i++)
		{
			m_unavailableButtons[i].SetActive(false);
		}

		int gold = PlayerProgression.Gold;
		// These prices are used when there is no GameConfig instance; OnPaidSummonTypePressed
		// deducts the same ones.
		int normalSummonCost = 1000;
		int superSummonCost = 10000;
		if( GameConfig.Instance != null )
		{
			normalSummonCost = GameConfig.Instance.SummonCostRegular;
			superSummonCost = GameConfig.Instance.SummonCostUltra;
		}

		// For example, with 900 gold and a cost of 1000 the label becomes the insufficient-gold
		// tag followed by "1000", and the button is disabled.
		if( gold < normalSummonCost )
		{
			m_summonCost[0].text = string.Format( "{0}{1}",
				m_insufficientGoldTag,
				normalSummonCost.ToString() );
			m_summonButtons[0].interactable = false;
		}
		else
		{
			m_summonCost[0].text = normalSummonCost.ToString();
			m_summonButtons[0].interactable = true;
		}

		if( gold < superSummonCost )
		{
			m_summonCost[1].text = string.Format( "{0}{1}",
				m_insufficientGoldTag,
				superSummonCost.ToString() );
			m_summonButtons[1].interactable = false;
		}
		else
		{
			m_summonCost[1].text = superSummonCost.ToString();
			m_summonButtons[1].interactable = true;
		}

		int playerLevel = PlayerProgression.Level;
		for( int i = 0; i < m_regularSummonGuaranteedItems.Length; i++ )
		{
			m_regularSummonGuaranteedItems[i].SetActive( false );
		}
		// The index ends as the last SummonLevels entry the player's level reaches. With {0, 5,
		// 10} and level 7 it is 1, and below every threshold it stays 0.
		// m_regularSummonGuaranteedItems needs an entry for that index.
		int guaranteedItemsIndex = 0;
		if( GameConfig.Instance != null )
		{
			for( int i = 0; i < GameConfig.Instance.SummonLevels.Length; i++ )
			{
				if( playerLevel >= GameConfig.Instance.SummonLevels[i] )
				{
					guaranteedItemsIndex = i;
				}
			}
		}
		m_regularSummonGuaranteedItems[guaranteedItemsIndex].SetActive( true );
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
		MessageSystem.StopReceiving(
			Message.SaveDataChanged,
			OnSaveDataChanged );
	}

	private IEnumerator UpdateFreeTimers()
	{
		while( true )
		{
			SetTimerTexts();

			yield return new WaitForSeconds( 1.0f );
		}
	}

	private void OnSaveDataChanged( object obj )
	{
		Reset();
		SetTimerTexts();
	}


	private void SetTimerTexts()
	{
		if( GameConfig.Instance != null )
		{
			// Measures the time since the last free regular summon with UnbiasedTime.
			TimeSpan diff = UnbiasedTime.Instance.Now() - PlayerProgression.LastRegularSummon;
			if( diff < GameConfig.Instance.RegularSummonTimeSpan )
			{
				TimeSpan timeLeft = GameConfig.Instance.RegularSummonTimeSpan - diff;
				m_freeButtons[0].SetActive( false );
				m_timerButtons[0].SetActive( true );
				// TimeSpan.Hours leaves out whole days, so 1 h 5 min 9 s shows as "01: 05: 09".
				m_timers[0].text = string.Format( "{0:00}: {1:00}: {2:00}",
					timeLeft.Hours,
					timeLeft.Minutes,
					timeLeft.Seconds );
			}
			else if( Advertisement.IsReady() )
			{
				// The cooldown is over and an ad can be shown. The free button is re-enabled here
				// because every summon press disables it.
				m_freeButtons[0].SetActive( true );
				m_unavailableButtons[0].SetActive( false );
				m_timerButtons[0].SetActive( false );
				Button buttonComponent = m_freeButtons[0].GetComponentInChildren<Button>();
				if( buttonComponent != null )
				{
					buttonComponent.interactable = true;
				}
			}
			else
			{
				// With no ad available, only the unavailable marker is shown. Slots other than 0
				// keep the hidden state that Reset gave them.
				m_freeButtons[0].SetActive( false );
				m_timerButtons[0].SetActive( false );
				m_unavailableButtons[0].SetActive( true );
			}
		}
	}

	public void OnPaidSummonTypePressed( string selection )
	{
		int cost = 0;
		
		// Disables every button so that no second summon can start. Reset and SetTimerTexts turn
		// them back on where they apply.
		for( int i = 0; i < m_freeButtons.Length; i++ )
		{
			Button buttonComponent = m_freeButtons[i].GetComponentInChildren<Button>();
			if( buttonComponent != null )
			{
				buttonComponent.interactable = false;
			}
		}
		for( int i = 0; i < m_summonButtons.Length; i++ )
		{
			m_summonButtons[i].interactable = false;
		}
		
		if( OnSelection != null )
		{
			// Without a GameConfig instance, the fallback prices that Reset shows.
			switch (selection)
			{
				case "regular":
				cost = GameConfig.Instance != null ? GameConfig.Instance.SummonCostRegular : 1000;
				break;

				case "ultra":
				cost = GameConfig.Instance != null ? GameConfig.Instance.SummonCostUltra : 10000;
				break;

				default:
				Logger.LogWarning("Unknown summon type requested");
				break;
			}
				// Gold is deducted only when a listener is attached. An unknown selection costs 0
				// but is still passed to OnSelection.
				PlayerProgression.Gold -= cost;
			OnSelection.Invoke(selection);
		}
	}

	public void OnFreeSummonTypePressed( string selection )
	{
		for( int i = 0; i < m_freeButtons.Length; i++ )
		{
			Button buttonComponent = m_freeButtons[i].GetComponentInChildren<Button>();
			if( buttonComponent != null )
			{
				buttonComponent.interactable = false;
			}
		}
		for( int i = 0; i < m_summonButtons.Length; i++ )
		{
			m_summonButtons[i].interactable = false;
		}
		m_adSelection = selection;

		ShowRewardedAd();
	}

	public void ShowRewardedAd()
	{
		Logger.Log( LogChannel.Ads, "Calling Advertisement.IsReady" );
		// Uses the "rewardedVideo" placement. When it is not ready, the buttons stay disabled
		// until a later refresh turns them back on.
		if(Advertisement.IsReady("rewardedVideo"))
		{
			Logger.Log("Ad ready!");
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			Logger.Log( LogChannel.Ads, "Not ready :(");
		}
	}

	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
			Logger.Log( LogChannel.Ads, "The ad was successfully shown." );
			if( OnSelection != null )
			{
				// Any selection other than "regular" stamps the ultra summon time.
				if (m_adSelection == "regular")
				{
					PlayerProgression.LastRegularSummon = UnbiasedTime.Instance.Now();
				}
				else
				{
					PlayerProgression.LastUltraSummon = UnbiasedTime.Instance.Now();
				}
				OnSelection.Invoke( m_adSelection );
			}
			break;
			// A skipped or failed ad grants no summon and stamps no time.
			case ShowResult.Skipped:
			Logger.Log( LogChannel.Ads, "The ad was skipped before reaching the end.");
			break;
			case ShowResult.Failed:
			Logger.LogError( LogChannel.Ads, "The ad failed to be shown.");
			break;
		}
	}
}
