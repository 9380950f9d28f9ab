/*
 * Shows a popup for a newly awarded arena. The init data looks up the arena content for its
 * localised name and popup picture, and records the player's stars and score. The popup replaces
 * the gold value with the player's current total before the base setup runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArenaPopupInitData : PopupInitData
{
	public string Name;
	public Sprite Picture;

	public ArenaPopupInitData(PlayerBase player, AssetID newArena, int gold)
	{
		Type = PopupType.ArenaAwarded;

		ArenaContent content = (ArenaContent)ContentManager.Instance.GetItem(newArena);
		Name = Localisation.LocString(content.ItemName);
		Picture = content.PopupPicture;

		StarRating = player.NumStars;
		PointsAwarded = player.TotalScore;
		Gold = gold;
	}
}

public class ArenaPopup : Popup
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

		// The cast throws if init data of another type reaches this popup, so the popup type and
		// init data class must match.
		ArenaPopupInitData arenaInit = (ArenaPopupInitData)initData;
		m_name.text = arenaInit.Name;
		m_picture.sprite = arenaInit.Picture;
	}

	public override bool IsComplete()
	{
		return base.IsComplete();
	}
}
