/*
 * Init data for a gold-awarded popup. It carries the player's stars and score and keeps the normal
 * and bonus coins as separate counts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GoldPopupInitData : PopupInitData
{
	public int NormalCoinsAwarded;
	public int BonusCoinsAwarded;

	public GoldPopupInitData(PlayerBase player, int normalCoinsAwarded, int bonusCoinsAwarded)
	{
		Type = PopupType.GoldAwarded;

		StarRating = player.NumStars;
		PointsAwarded = player.TotalScore;
		NormalCoinsAwarded = normalCoinsAwarded;
		BonusCoinsAwarded = bonusCoinsAwarded;
	}
}
