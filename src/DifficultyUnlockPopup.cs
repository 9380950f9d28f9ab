/*
 * Announces that a new difficulty has been unlocked for a track. The init data looks up the track
 * content, joins its artists with slashes, takes its picture and logs an analytics event. The
 * popup replaces the gold with the player's current total, runs the base setup and shows the track
 * details with a localised difficulty label.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;

public class DifficultyUnlockPopupInitData : PopupInitData
{
	public string TrackName;
	public string TrackAuthor;
	public int Difficulty;
	public Sprite Picture;
	
	public DifficultyUnlockPopupInitData(PlayerBase player, AssetID track, GameData.DifficultyLevel difficulty, int gold)
	{
		Type = PopupType.DifficultyAwarded;
		StarRating = player.NumStars;
		PointsAwarded = player.TotalScore;
		Difficulty = (int)difficulty;
		Gold = gold;

		// The lookup uses the track ID with Version.None rather than the versioned ID that was
		// passed in.
		AssetID noVersionTrack = new AssetID(track.ID, AssetID.Version.None);
		TrackContent trackContent = (TrackContent)ContentManager.Instance.GetItem(noVersionTrack);
		string name = trackContent.Name;
		string author = string.Empty;
		var artists = trackContent.Artist;
		// Artists are joined with "/" and no leading separator, so [A, B] gives "A/B" and an empty
		// list gives an empty string.
		for (int i = 0; i < artists.Count; ++i)
		{
			if(i > 0)
			{
				author +="/";
			}
			author += artists[i];
		}

		TrackName = name;
		TrackAuthor = author;
		Picture = trackContent.Picture;

		// The event name is built from the versioned ID that was passed in, not the versionless
		// one used for the lookup.
		AnalyticsManager.LogEvent(string.Format("TrackDifficultyUnlock_{0}", track.ToString()));
	}
}

public class DifficultyUnlockPopup : Popup
{
	[SerializeField]
	private TextMeshProUGUI m_trackName; 
	[SerializeField]
	private TextMeshProUGUI m_trackAuthor;
	[SerializeField]
	private TextMeshProUGUI m_difficultyUnlockedString;
	[SerializeField]
	private Image m_image;

	private string[] m_text = new string[] { "[[EASY_DIFFICULTY]]", "[[MEDIUM_DIFFICULTY]]", "[[HARD_DIFFICULTY]]" };

	public override void Initialise(PopupInitData initData)
	{
		// cache the total amount of coins
		initData.Gold = PlayerProgression.Gold;

		// initialise slide in
		base.Initialise(initData);

		DifficultyUnlockPopupInitData data = (DifficultyUnlockPopupInitData)initData;

		m_trackName.text = data.TrackName;
		m_trackAuthor.text = data.TrackAuthor;
		// The difficulty enum value indexes the three labels, so it must be 0, 1 or 2.
		m_difficultyUnlockedString.text = Localisation.LocString(m_text[data.Difficulty]);
		m_image.sprite = data.Picture;
	}

	public override bool IsComplete()
	{
		return base.IsComplete();
	}
}
