using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Used to configure the display of user content in the player profile.
/// </summary>
[System.Serializable]
public class Unlock
{
    /// <summary>
    /// Stars required to unlock a content item.
    /// </summary>
    public int NumStars;

    /// <summary>
    /// ID of a content item that can be unlocked.
    /// </summary>
    public AssetID ID;
}

/// <summary>
/// Used to configure the requirements to unlock content in the shell.
/// </summary>
[System.Serializable]
public class UnlockEntry
{
    /// <summary>
    /// The track which unlocks content.
    /// </summary>
    public AssetID Track;

    /// <summary>
    /// The items that will be unlocked.
    /// </summary>
    public Unlock[] UnlockDetails;

    /// <summary>
    /// Whether the entry is collapsed/expanded.
    /// </summary>
    public bool ExpandedView = false;
}

/// <summary>
/// Used to configure singleplayer requirements.
/// </summary>
[ExecuteInEditMode]
public class Unlocks : MonoBehaviour
{
    /// <summary>
    /// Configure whether tracks are automatically generated based on ContentManager component
    /// </summary>
    public bool AutoGenerate;

    /// <summary>
    /// If AutoGenerate is true then this defines how many tracks to generate from left-right
    /// </summary>
    public int NumTracksToGenerate;

    /// <summary>
    /// Entries that decide which content items particular tracks unlock
    /// </summary>
    public UnlockEntry[] Entries = null;

    /// <summary>
    /// Gets a list of items unlocked for the specified number of stars on a track
    /// </summary>
    /// <param name="track">Track</param>
    /// <param name="stars">Number of stars</param>
    /// <returns></returns>
    public List<AssetID> GetUnlocksForTrack(AssetID track, int stars)
    {
        // An unknown track or too few stars gives an empty list, never null.
        List<AssetID> unlockedAssets = new List<AssetID>();
        
        for (int i = 0; i < Entries.Length; i++)
        {
            // Every entry for the track is scanned, so duplicate entries add their items together.
            if (Entries[i].Track == track)
            {
                for (int j = 0; j < Entries[i].UnlockDetails.Length; j++)
                {
                    // Inclusive threshold: an item needing 3 stars unlocks at exactly 3.
                    if(Entries[i].UnlockDetails[j].NumStars <= stars)
                    {
                        unlockedAssets.Add(Entries[i].UnlockDetails[j].ID);
                    }
                }
            }
        }

        return unlockedAssets;
    }

    /// <summary>
    /// Gets the track and stars required to unlock the specified asset
    /// </summary>
    /// <param name="asset">ID of an asset that can be unlocked</param>
    /// <param name="trackID">Track ID</param>
    /// <param name="numStars">Number of stars required</param>
    /// <returns>True if method was successful, false if the asset does not appear anywhere</returns>
    public bool GetUnlockRequirements(AssetID asset, ref AssetID trackID, ref int numStars)
    {
        bool successful = false;
        // Reset first so callers see Invalid and 0 when the asset is not found.
        trackID = AssetID.Invalid;
        numStars = 0;

        for (int i = 0; i < Entries.Length; i++)
        {
            UnlockEntry entry = Entries[i];

            for (int j = 0; j < entry.UnlockDetails.Length; j++)
            {
                if (entry.UnlockDetails[j].ID == asset)
                {
                    successful = true;

                    // Found the asset, get the track number
                    trackID = entry.Track;

                    // Get the star number
                    numStars = entry.UnlockDetails[j].NumStars;

                    // The first entry listing the asset wins.
                    return successful;
                }
            }
        }

        return successful;
    }
}
