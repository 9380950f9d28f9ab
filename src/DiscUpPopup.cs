/*
 * Shows a disc being gained in multiplayer. Initialise swaps in the player's current gold and
 * stores the disc, level, win and coin values. If an object tagged MultiplayerBar exists, its bar
 * is set up with those values. Collecting plays the bar's increase animation using m_disc, waits
 * m_collectPause seconds and closes.
 */
using UnityEngine;
using System.Collections;

public class DiscUpPopupInitData : PopupInitData
{
	public int NumDiscs;
	public int Level;
	public int Coins;
	public int NumWins;

	public DiscUpPopupInitData(int numDiscs, int level, int coins, int points, int numWins)
	{
		Type = PopupType.DiscUp;
		NumDiscs = numDiscs;
		Level = level;
		Coins = coins;
		PointsAwarded = points;
		NumWins = numWins;
	}
}

public class DiscUpPopup : Popup 
{
	[SerializeField]
	private float m_collectPause;
	[SerializeField]
	private GameObject m_disc;

	private int m_numDiscs;
	private int m_level;
	private int m_numWins;
	private int m_numCoins;
	private MultiplayerTopBar m_bar;

	public override void Initialise(PopupInitData data)
	{
		// cache the total amount of coins
		data.Gold = PlayerProgression.Gold;

		// initialise slide in
		base.Initialise(data);

		DiscUpPopupInitData upData = (DiscUpPopupInitData)data;
		m_numDiscs = upData.NumDiscs;
		m_level = upData.Level;
		m_numWins = upData.NumWins;
		m_numCoins = upData.Coins;

		GameObject barObj = GameObject.FindGameObjectWithTag("MultiplayerBar");
		if(barObj != null)
		{
			m_bar = barObj.GetComponent<MultiplayerTopBar>();
			m_bar.ShowDiscs(true);
			// The bar first shows one fewer than NumDiscs, so the animation can run from the old
			// count; with 4 discs now, it shows 3 and then animates up to 4.
			m_bar.SetNumDiscs(m_numDiscs - 1);
			m_bar.SetLevel(m_level);
			m_bar.SetNumberOfWins(m_numWins);
			m_bar.SetCoins(m_numCoins);
		}
	}

	public void OnCollect()
	{
		StartCoroutine(ExitSequence());
	}

	IEnumerator ExitSequence()
	{
		// Without a bar, the popup still waits out the pause and closes.
		if(m_bar != null)
		{
			m_bar.StartDiscIncreaseAnimation(m_numDiscs - 1, m_numDiscs, m_disc);
		}

		yield return new WaitForSeconds(m_collectPause);

		m_userDismissed = true;
		Dismiss();
	}
}
