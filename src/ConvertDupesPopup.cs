/*
 * Offers to turn duplicate heroes into gold. Initialise counts the extra copies in each quality
 * tier and prices them with the per-tier values in GameConfig. It fills the per-tier and total
 * labels and points the coin effect at the caller's coin graphics. Confirming resets every listed
 * hero to one copy and credits the gold at once. ExitSequence then counts the shown total down
 * while the player's coin text counts up, waits for the particles and closes. Cancelling changes
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ConvertDupesPopupInitData : PopupInitData
{
	public Dictionary<AssetID, int> DuplicateHeroes;
	public GameObject CoinReceiving;
	public GameObject CoinFinished;
	public TextMeshProUGUI PlayerCoinsText;

	public ConvertDupesPopupInitData(Dictionary<AssetID, int> duplicateHeroes, GameObject receivingGraphic, GameObject finishedGraphic, TextMeshProUGUI playerCoinsText)
	{
		Type = PopupType.ConvertDupes;
		DuplicateHeroes = duplicateHeroes;
		CoinReceiving = receivingGraphic;
		CoinFinished = finishedGraphic;
		PlayerCoinsText = playerCoinsText;
	}
}

public class ConvertDupesPopup : Popup 
{
	[SerializeField]
	private TextMeshProUGUI[] m_heroNumbers;

	[SerializeField]
	private TextMeshProUGUI[] m_heroValues;

	[SerializeField]
	private TextMeshProUGUI m_totalNumber;

	[SerializeField]
	private TextMeshProUGUI m_totalValue;

	[SerializeField]
	private GoldCoinRewardEffect m_coinEffect;

	private Dictionary<AssetID, int> m_duplicateHeroes;
	private TextMeshProUGUI m_playerCoinsText;
	private int m_totalCashValue;
	
	public override void Initialise(PopupInitData initData)
	{
		base.Initialise(initData);

		ConvertDupesPopupInitData convertInitData = (ConvertDupesPopupInitData)initData;
		m_duplicateHeroes = convertInitData.DuplicateHeroes;

		int[] numPerQuality = new int[GameConfig.Instance.DupeValues.Length];
		foreach(var pair in m_duplicateHeroes)
		{
			AssetID assetID = pair.Key;
			// The count includes the copy that is kept, so one is subtracted; a hero held 3 times
			// adds 2 duplicates to its tier.
			int number = pair.Value - 1;
			UnlockableItem.Quality assetQuality = ContentManager.Instance.GetItemQuality(assetID);
			// The quality enum value is used directly as the tier index, so it must be below the
			// DupeValues length.
			numPerQuality[(int)assetQuality] += number;
		}

		int totalNumber = 0;
		for (int i = 0; i < numPerQuality.Length; ++i)
		{
			// Only tiers that have a number label add to the displayed total count.
			if(i < m_heroNumbers.Length)
			{
				m_heroNumbers[i].text = Localisation.LocString("[[DUPLICATE_AMOUNT]]").Replace("%VAL", numPerQuality[i].ToString());
				totalNumber += numPerQuality[i];
			}
		}

		m_totalCashValue = 0;
		// The loop runs over the value labels and indexes DupeValues, so there must be no more
		// value labels than tiers; for example, 2 duplicates at a tier worth 50 show 100 and add
		// 100 to the total.
		for(int i = 0; i < m_heroValues.Length; ++i)
		{
			int dupesValue = numPerQuality[i] * GameConfig.Instance.DupeValues[i];
			m_heroValues[i].text = string.Format("{0}", dupesValue);
			m_totalCashValue += dupesValue;
		}

		m_totalNumber.text = Localisation.LocString("[[DUPLICATE_AMOUNT]]").Replace("%VAL", totalNumber.ToString());
		m_totalValue.text = string.Format("{0}", m_totalCashValue);

		m_coinEffect.SetTarget(convertInitData.CoinReceiving.transform);
		m_coinEffect.SetReceivingGraphic(convertInitData.CoinReceiving);
		m_coinEffect.SetFinishedGraphic(convertInitData.CoinFinished);

		m_playerCoinsText = convertInitData.PlayerCoinsText;
	}

	public void OnConfirmPressed()
	{
		foreach(var pair in m_duplicateHeroes)
		{
			// Each listed hero goes back to one copy, which removes exactly the duplicates that
			// were priced.
			PlayerProgression.SetUnlockCount(pair.Key, 1);
		}

		m_coinEffect.Running = true;

		// The full amount is credited here; ExitSequence only animates the display toward this new
		// total.
		PlayerProgression.Gold += m_totalCashValue;

		DisableAllButtons();
		StartCoroutine(ExitSequence());
	}

	public void OnCancelPressed()
	{
		// Closes without touching heroes or gold.
		UserDismissedButtonHandler();
	}

	IEnumerator ExitSequence()
	{
		// create coins counting down effect
		int numCoinsLeft = m_totalCashValue;
		{
			int coinDecrement = 1;
			coinDecrement = Mathf.Clamp(coinDecrement, 1, coinDecrement);
			// The step grows by one each frame, so the countdown speeds up: a total of 10 shows
			// 10, 9, 7 and 4 over four frames, then 0. With a total of zero the loop never runs.
			while(numCoinsLeft > 0)
			{
				m_totalValue.text = string.Format("{0}", numCoinsLeft);
				numCoinsLeft -= coinDecrement;
				// The clamp at zero keeps the last step from going negative.
				numCoinsLeft = Mathf.Clamp(numCoinsLeft, 0, numCoinsLeft);
				// Shows the already-credited gold minus what is still counting down, so the two
				// labels move in step.
				m_playerCoinsText.text = (PlayerProgression.Gold - numCoinsLeft).ToString();

				coinDecrement++;

				yield return null;
			}
		}

		// stop coin effects
		m_coinEffect.Running = false;

		// display 0 coins left
		m_totalValue.text = string.Format("{0}", numCoinsLeft);
		m_playerCoinsText.text = (PlayerProgression.Gold).ToString();

		// wait for all particles to finish
		while(!m_coinEffect.HasFinished())
		{
			// Polls once per frame until the coin effect reports that it has finished.
			yield return null;
		}

		UserDismissedButtonHandler();
	}
}
