/*
 * Shows a disc being lost in multiplayer. Initialise swaps in the player's current gold and stores
 * the disc, level, win and coin values. If an object tagged MultiplayerBar exists, its bar is set
 * up with those values. Collecting plays the bar's decrease animation, waits m_collectPause
 * seconds and closes.
 */
using UnityEngine;
using System.Collections;

public class DiscDownPopupInitData : PopupInitData
{
	public int NumDiscs;
	public int Level;
	public int Coins;
	public int NumWins;

	public DiscDownPopupInitData(int numDiscs, int level, int coins, int points, int numWins)
	{
		Type = PopupType.DiscDown;
		NumDiscs = numDiscs;
		Level = level;
		Coins = coins;
		PointsAwarded = points;
		NumWins = numWins;
	}
}

public class DiscDownPopup : Popup 
{
	[SerializeField]
	private float m_collectPause;

	private int m_numDiscs;
	private int m_level;
	private int m_numWins;
	private int m_coins;
	private MultiplayerTopBar m_bar;

	public override void Initialise(PopupInitData data)
	{
		// cache the total amount of coins
		data.Gold = PlayerProgression.Gold;

		// initialise slide in
		base.Initialise(data);

		DiscDownPopupInitData downData = (DiscDownPopupInitData)data;
		m_numDiscs = downData.NumDiscs;
		m_level = downData.Level;
		m_numWins = downData.NumWins;
		m_coins = downData.Coins;


		GameObject barObj = GameObject.FindGameObjectWithTag("MultiplayerBar");
		if(barObj != null)
		{
			m_bar = barObj.GetComponent<MultiplayerTopBar>();
			m_bar.ShowDiscs(true);
			// The bar first shows one more than NumDiscs, so the animation can run from the old
			// count; with 3 discs left, it shows 4 and then animates down to 3.
			m_bar.SetNumDiscs(m_numDiscs + 1);
			m_bar.SetLevel(m_level);
			m_bar.SetNumberOfWins(m_numWins);
			m_bar.SetCoins(m_coins);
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
			m_bar.StartDiscDecreaseAnimation(m_numDiscs + 1, m_numDiscs);
		}

		yield return new WaitForSeconds(m_collectPause);

		m_userDismissed = true;
		Dismiss();
	}
}
