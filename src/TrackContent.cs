using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads a track's difficulty charts, description and album art; the audio lives in a second bundle
/// loaded on its own by LoadAudio.
/// </summary>
public class TrackContent : UnlockableItem
{
    public TextAsset[] TrackMarkup;
    public TextAsset Description;
    public Sprite Picture;

    // for now, we're going to load audio within the track, so we can ditch it
    // nice and easily when we need to get back loads of memory
    public AudioClip Audio;

    public override ContentManager.Type Type { get { return ContentManager.Type.Track; } }

    private AssetBundle m_loadedAudioBundle;

    /// <summary>
    /// Performs an async load of all assets required to display this track
    /// </summary>
    /// <param name="onLoadComplete"></param>
    /// <returns>An iterator that can be used to early out from loading.</returns>
    protected override IEnumerator LoadInternal(System.Action<UnlockableItem> onLoadComplete)
    {
        // Index 0 is easy, 1 medium, 2 hard.
        TrackMarkup = new TextAsset[3];
        string bundleName = string.Format(ItemID.ID);

        // Reset before requesting so a failure left by an earlier load doesn't end the wait at once.
        m_error = false;
        ResourceLoader.Instance.RequestBundle(bundleName, OnBundleLoaded, false, false);

        while (m_loadedBundle==null && !m_error)
        {
            yield return null;
        }

        if (m_error)
        {
            Logger.LogWarning("Track metadata failed to load: " + bundleName);
        }
        else
        {
            // The format strings have no placeholder, so the ID argument is ignored and every
            // track uses the same fixed asset names inside its own bundle.
            string easyMarkupName = string.Format("easy.txt", ItemID.ID);
            string medMarkupName = string.Format("medium.txt", ItemID.ID);
            string hardMarkupName = string.Format("hard.txt", ItemID.ID);
            string descName = string.Format("description.txt", ItemID.ID);
            string picName = string.Format("AlbumArt.png", ItemID.ID);

            // create a generalised load request so we don't wait for one asset to finish loading before kicking off the other
            AssetBundleRequest easyLoadRequest = m_loadedBundle.LoadAssetAsync(easyMarkupName);
            AssetBundleRequest mediumLoadRequest = m_loadedBundle.LoadAssetAsync(medMarkupName);
            AssetBundleRequest hardLoadRequest = m_loadedBundle.LoadAssetAsync(hardMarkupName);
            AssetBundleRequest descriptionLoadRequest = m_loadedBundle.LoadAssetAsync(descName);
            AssetBundleRequest picLoadRequest = m_loadedBundle.LoadAssetAsync(picName, typeof(Sprite));

            yield return easyLoadRequest;
            yield return mediumLoadRequest;
            yield return hardLoadRequest;
            yield return descriptionLoadRequest;
            yield return picLoadRequest;

            TrackMarkup[0] = easyLoadRequest.asset as TextAsset;
            TrackMarkup[1] = mediumLoadRequest.asset as TextAsset;
            TrackMarkup[2] = hardLoadRequest.asset as TextAsset;
            Description = descriptionLoadRequest.asset as TextAsset;
            Picture = picLoadRequest.asset as Sprite;
        }

        // Called on failure too, with charts, description and picture left null.
        if (null != onLoadComplete)
        {
            onLoadComplete(this);
        }
    }

    void OnTrackAudioLoaded(AssetBundle bundle)
    {
        m_loadedAudioBundle = bundle;
        // Shares m_error with the metadata load, so a failed audio load also marks the item as
        // failed.
        m_error = (m_loadedAudioBundle == null);
    }

    public IEnumerator LoadAudio()
    {
        // The audio bundle is the item ID plus "audio", e.g. "abcaudio" for ID "abc".
        string bundleName = string.Format("{0}audio", ItemID.ID);

        m_error = false;

        // Tracks fetched on demand must already be downloaded; otherwise nothing is requested and
        // Audio stays as it was.
        if (DownloadOnDemand && !Downloaded)
        {
            Logger.LogError(LogChannel.ODR, "Requested a DLC track audio file that hasn't been downloaded yet");
            yield break;
        }

        ResourceLoader.Instance.RequestBundle(bundleName, OnTrackAudioLoaded, true, DownloadOnDemand);

        while (m_loadedAudioBundle==null && !m_error)
        {
            yield return null;
        }

        if (m_loadedAudioBundle != null)
        {
            AssetBundleRequest loadRequest = m_loadedAudioBundle.LoadAssetAsync(string.Format("{0}.ogg", ItemID.ID));

            yield return loadRequest;

            Audio = loadRequest.asset as AudioClip;

            if (null != Audio)
            {
                Logger.Log(string.Format("Loaded {0} audio from a bundle", ItemID.ID));
            }
        }
        else
        { 
            Logger.LogWarning("Failed to load audio: " + bundleName); 
        }
    }

    /// <summary>
    /// Releases the audio bundle by the same name LoadAudio built; Audio itself is not cleared
    /// here.
    /// </summary>
    public void UnloadAudio()
    {
        string bundleName = string.Format("{0}audio", ItemID.ID);

        ResourceLoader.Instance.ReleaseBundle(bundleName);
    }

    // Some convenience functions
    public string Name
    {
        get
        {
            string name = "Track Name";

            JSONObject json = new JSONObject(Description.text);

            JSONObject val = json.GetField("Name");
            if (val != null)
                name = val.str;

            return name;
        }
    }

    /// <summary>
    /// Expects Artist to be a JSON array of strings; with no such field it gives an empty list.
    /// </summary>
    public List<string> Artist
    {
        get
        {
            List<string> artist = new List<string>();

            JSONObject json = new JSONObject(Description.text);

            JSONObject val = json.GetField("Artist");
            if (val != null)
            {
                for (int i = 0; i < val.list.Count; i++)
                {
                    artist.Add(val.list[i].str);
                }
            }

            return artist;
        }
    }


    /// <summary>
    /// Returns the trackid that this audio bundle has 
    /// </summary>
    /// <returns>The track id of the bundle, for ODR purposes (which do not exist yet for anything else).</returns>
    public override string GetDownloadName()
    {
        // Lower-cased, unlike the name LoadAudio requests, so both agree only when the ID is
        // already lower case.
        return string.Format("{0}audio", ItemID.ID.ToLower());
    }
}
