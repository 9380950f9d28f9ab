/*
 * Shows a popup for a newly awarded champion. The init data looks up the champion content for its
 * localised hero name and picture, and records the player's stars and score. Initialise replaces
 * the gold passed in with the player's current total, then fills the name and image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChampionPopupInitData : PopupInitData
{
	public string Name;
	public Sprite Picture;

	public ChampionPopupInitData(PlayerBase player, AssetID assetID, int gold)
	{
		Type = PopupType.ChampionAwarded;

		var championContent = (ChampionContent)ContentManager.Instance.GetItem(assetID);
		Name = Localisation.LocString(championContent.HeroName);
		Picture = championContent.Picture;

		StarRating = player.NumStars;
		PointsAwarded = player.TotalScore;
		Gold = gold;
	}
}

public class ChampionPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI m_name;
	[SerializeField]
	private Image m_picture;

	public override void Initialise(PopupInitData initData)
	{
		// cache the total amount of coins
		initData.Gold = PlayerProgression.Gold;

		// initialise slide in
		base.Initialise(initData);

		// The cast throws if init data of another type reaches this popup.
		ChampionPopupInitData championInit = (ChampionPopupInitData)initData;
		m_name.text = championInit.Name;
		m_picture.sprite = championInit.Picture;
	}

	public override bool IsComplete()
	{
		return base.IsComplete();
	}
}
