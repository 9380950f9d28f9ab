using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match being set up and played: the mode, the difficulty and what each player brings. It lives on
/// the initialiser scene (build index 0); Boot checks for it.
/// </summary>
public class GameData : MonoBehaviour
{
    public enum GameMode
    {
        EditorTest,
        Solo,
        LocalDuel,
        AIBattle,
        OnlineDuel,
        LiveChallenge,
        RecordingAsyncChallenge
    }

    /// <summary>How well a note was hit. Used as an index 0..3, so the order stays.</summary>
    public enum HitQuality
    {
        Miss = 0,
        OK,
        Good,
        Perfect = 3
    }

    public enum DifficultyLevel
    {
        easy = 0,
        medium,
        hard
    }

    public static GameData Instance { get; private set; }

    public GameMode CurrentMode;

    /// <summary>What each player brings, indexed by player (0 the opponent's side, 1 the local player's).</summary>
    public AssetID[] Characters = { new AssetID(), new AssetID() };
    public AssetID[] Champions = { new AssetID(), new AssetID() };
    public AssetID[] Arenas = { new AssetID(), new AssetID() };

    /// <summary>The track chosen, without its difficulty variant.</summary>
    public AssetID CurrentTrack = new AssetID();

    public DifficultyLevel Difficulty;

    /// <summary>The chosen track with the variant of the chosen difficulty.</summary>
    public AssetID CurrentTrackWithDifficulty
    {
        get { return new AssetID(CurrentTrack.ID, Utils.ConvertDifficultyToAssetVariant(Difficulty)); }
    }

    /// <summary>Seconds each digit of a countdown stays up.</summary>
    public float CountdownSpeed = 1f;

    /// <summary>The player whose looks the content selector screens are choosing.</summary>
    public int ContentSelectorPlayerIndex;

    /// <summary>The player who won the last match (null for a draw).</summary>
    public PlayerBase WinningPlayer;

    /// <summary>The recorded run of another player that the next race is against, or null.</summary>
    public PlayerTrackRecord RecordedPlayerData;

    /// <summary>The recordings raced against already, so that the same one is not found twice.</summary>
    public List<string> PlayedRecordings = new List<string>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
