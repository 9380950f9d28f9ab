using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Picks the track (one of the unlocked ones) and its difficulty (easy always, medium and hard once the
/// track's b and c variants are unlocked), then goes on to the avatar, or to find an opponent online.
/// </summary>
public class TrackDifficultySelect : UIScreen
{
    [SerializeField]
    private TextMeshProUGUI m_trackName;

    /// <summary>One per GameData.DifficultyLevel, shown when the track can be played at it.</summary>
    [SerializeField]
    private GameObject[] m_difficultyButtons;

    private List<AssetID> m_tracks;
    private int m_trackIndex;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        m_tracks = PlayerProgression.GetUnlockedItems(ContentManager.Type.Track);
        OnTrackChanged(0);
    }

    /// <summary>Steps through the unlocked tracks (step -1 or 1).</summary>
    public void OnTrackChanged(int step)
    {
        m_trackIndex = (m_trackIndex + step + m_tracks.Count) % m_tracks.Count;
        AssetID track = m_tracks[m_trackIndex];
        GameData.Instance.CurrentTrack = new AssetID(track.ID);
        m_trackName.text = ((TrackContent)ContentManager.Instance.GetItem(track)).Name;

        for (int i = 0; i < m_difficultyButtons.Length; i++)
        {
            AssetID variant = new AssetID(track.ID, Utils.ConvertDifficultyToAssetVariant((GameData.DifficultyLevel)i));
            m_difficultyButtons[i].SetActive(i == (int)GameData.DifficultyLevel.easy || PlayerProgression.IsItemUnlocked(variant));
        }
    }

    public void OnDifficultySelected(int difficulty)
    {
        PlayForwardSound();

        GameData.Instance.Difficulty = (GameData.DifficultyLevel)difficulty;
        RequestScreenChange(GameData.Instance.CurrentMode == GameData.GameMode.OnlineDuel ? "FindingOpponent" : "Personalise");
    }
}
