/*
 * Shows a newly awarded character, whose vector art is loaded asynchronously. Initialise hides the
 * image and starts loading the content. OnLoadComplete then either shows the art and keeps a
 * reference to it, or unloads it at once if the player has already dismissed the popup. Together
 * with Dismiss, this releases the content whether the load or the dismissal happens first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SVGImporter;

public class CharacterPopupInitData : PopupInitData
{
	public AssetID CharacterAssetID;

	public CharacterPopupInitData(PlayerBase player, AssetID assetID, int gold)
	{
		Type = PopupType.CharacterAwarded;
		CharacterAssetID = assetID;
		StarRating = player.NumStars;
		PointsAwarded = player.TotalScore;
		Gold = gold;
	}
}

public class CharacterPopup : Popup
{
	[SerializeField]
	private SVGImage m_picture;

	private CharacterContent m_loadedCharacter;

	public override void Initialise(PopupInitData initData)
	{
		// cache the total amount of coins
		initData.Gold = PlayerProgression.Gold;

		// initialise slide in
		base.Initialise(initData);

		// The image stays hidden until OnLoadComplete assigns the art, so nothing shows while
		// loading.
		m_picture.enabled = false;

		CharacterPopupInitData characterInit = (CharacterPopupInitData)initData;
		CharacterContent characterContent = ContentManager.Instance.GetItem(characterInit.CharacterAssetID) as CharacterContent;
		// If the ID does not resolve to CharacterContent, no load starts and the picture stays
		// hidden.
		if(characterContent != null)
		{
			characterContent.Load(OnLoadComplete);
		}
	}

	/// <summary>
	/// Also unloads the character if the load already finished.
	/// </summary>
	public override void Dismiss()
	{
		base.Dismiss();
		if(m_loadedCharacter != null)
		{
			Logger.Log("Unloading character");
			m_loadedCharacter.Unload();
		}
	}

	public override bool IsComplete()
	{
		return base.IsComplete();
	}

	void OnLoadComplete(UnlockableItem item)
	{
		// A null item, or one that is not CharacterContent, is ignored.
		if(item != null)
		{
			CharacterContent characterContent = item as CharacterContent;
			if(characterContent != null && m_userDismissed)
			{
				// Dismissed before the load finished, so Dismiss had nothing to unload yet.
				characterContent.Unload();
			}
			else if(characterContent != null)
			{
				m_picture.enabled = true;
				m_picture.vectorGraphics = characterContent.FullSVGImage;
				// The reference is kept only when the art is shown, so Dismiss unloads only
				// content that was actually displayed.
				m_loadedCharacter = characterContent;
			}
		}
	}
}
