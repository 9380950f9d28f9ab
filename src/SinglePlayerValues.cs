/*
 * Stores designer-set opponent choices per track and picks a portrait, hero and arena for a track.
 * The difficulty selects the slot, or variant a when OneEntryPerTrack is set. If no entry matches
 * the track, each of the three is instead picked at random from all content of its type.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// This data structure is used in Resources/Singleplayer/SinglePlayerValues.prefab
/// </summary>
public class SinglePlayerValues : MonoBehaviour
{
    /// <summary>
    /// Decides which entry a track will appear in.
    /// </summary>
    [System.Serializable]
    public class SinglePlayerEntry
    {
        /// <summary>
        /// Lookups compare only the ID part of this track, so the slot within an entry is chosen by
        /// variant, not by the stored track's variant.
        /// </summary>
        public AssetID Track;
        public AssetID[] Portrait;
        public AssetID[] Hero;
        public AssetID[] Arena;
        public bool ExpandedView;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SinglePlayerEntry()
        {
            // Five slots per array. GetOpponentValues reads slot (variant value - 1).
            Portrait = new AssetID[5];
            Hero = new AssetID[5];
            Arena = new AssetID[5];
        }
    }

    /// <summary>
    /// Entries that specifically decide which character, hero and arena appears against particular tracks
    /// </summary>
    public SinglePlayerEntry[] Entries = null;

    /// <summary>
    /// When true, every lookup reads the variant a slot, whatever the difficulty.
    /// </summary>
    public bool OneEntryPerTrack;
    public bool NumTracks;

    //references
    [SerializeField]
    private ContentManager m_contentManager;

    public bool GetOpponentValues(AssetID trackID, out AssetID portrait, out AssetID hero, out AssetID arena)
    {
        portrait = AssetID.Invalid;
        hero = AssetID.Invalid;
        arena = AssetID.Invalid;
        bool success = false;

        AssetID songID = new AssetID(trackID);

        if (OneEntryPerTrack)
        {
            // EDITOR OVERRIDE
            songID.Variant = AssetID.Version.a;
        }
        else
        {
            songID.Variant = Utils.ConvertDifficultyToAssetVariant(GameData.Instance.Difficulty);
        }

        if (Entries != null)
        {
            // Several entries may share a track ID, but only the first match is used.
            SinglePlayerEntry[] entries = Entries.Where(x => x.Track.ID == songID.ID).ToArray();
            
            // An enum value of 1 reads slot 0, so the variant must map into 1..5 to stay inside
            // the five-slot arrays.
            int i = (int)songID.Variant; i--;

            if (entries != null && entries.Length > 0)
            {
                portrait = entries[0].Portrait[i];
                hero = entries[0].Hero[i];
                arena = entries[0].Arena[i];
                success = true;

                Logger.Log(string.Format("Track {0}, selected portrait {1}, hero {2}, arena {3}", trackID.ToString(), portrait.ToString(), hero.ToString(), arena.ToString()));
            }
        }

        // The random fallback means the method returns true in every case that completes.
        // Random.Range with ints excludes its upper bound, so any index from 0 to Count - 1 can be
        // picked.
        if (!success)
        {
            // The fallback reads ContentManager.Instance, not the serialized m_contentManager
            // field.
            List<AssetID> allCharacters = ContentManager.Instance.GetAllIDsForType(ContentManager.Type.Character);
            List<AssetID> allHeros = ContentManager.Instance.GetAllIDsForType(ContentManager.Type.Champion);
            List<AssetID> allArenas = ContentManager.Instance.GetAllIDsForType(ContentManager.Type.Arena);

            portrait = allCharacters[UnityEngine.Random.Range(0, allCharacters.Count)];
            hero = allHeros[UnityEngine.Random.Range(0, allHeros.Count)];
            arena = allArenas[UnityEngine.Random.Range(0, allArenas.Count)];
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Looks the component up on this same GameObject and ignores the serialized m_contentManager
    /// field.
    /// </summary>
    public ContentManager GetContentManager()
    {
        ContentManager mgr = GetComponent<ContentManager>();
        return mgr;
    }
}
