/*
 * Describes a champion's prefab, camera placement, UI text and sound clips, and loads the prefab
 * and clips from an asset bundle named by the item ID. LoadInternal requests the bundle and waits
 * each frame until the inherited OnBundleLoaded stores it or flags an error. It then loads the
 * prefab, runs LoadAudio and then WaitForAudioLoad, and finally calls the completion callback. The
 * callback also runs when the bundle fails; in that case the prefab and clip fields keep whatever
 * values they already held.
 */
using System.Collections;
using UnityEngine;

public class ChampionContent : UnlockableItem
{
    /// <summary>
    /// Asset name looked up in the bundle; ChampionPrefab is overwritten only when this lookup
    /// succeeds.
    /// </summary>
    public string ChampionPrefabName;
    public GameObject ChampionPrefab;
    public float CameraHeight;
    public float CameraLeftRightRotation;
    public float CameraUpDownRotation;
    public Sprite Picture;
    public GameObject SpecialAbility;

    public Vector3 VictoryCamPos;
    public Vector3 VictoryCamRot;
    public Vector3 DefeatCamPos;
    public Vector3 DefeatCamRot;

    public Color AbilityVFXColour;
    public float DefaultRotation;

    public float VSScreenYOffset = 0.0f;

    public string SFXBaseName;
    /// <summary>
    /// Clip asset names are built as prefix_base_name.wav, and numbered sets add _n counting from
    /// 1, so attack clip 3 is "{SFXPrefix}_{SFXBaseName}_attack_3.wav".
    /// </summary>
    public string SFXPrefix = "DB_sfx_character";
    public string SFXAttackName = "attack";
    /// <summary>
    /// Sets the length of the AttackSFX array that LoadAudio allocates; zero gives an empty array
    /// and no attack requests.
    /// </summary>
    public int NumAttackSFX = 5;
    public string SFXGetHitName = "pain";
    public int NumGetHitSFX = 5;
    public string SFXIntroName = "intro";
    public string SFXOutroName = "outro";
    public string SFXKOName = "ko";
    public AudioClip IntroSFX;
    public AudioClip OutroSFX;
    /// <summary>
    /// Replaced with a new array on every audio load; slots whose asset is missing stay null.
    /// </summary>
    public AudioClip[] AttackSFX;
    public AudioClip[] GetHitSFX;
    public AudioClip KOSFX;

    [Tooltip("This only affects normal gameplay taps - abilities are not modified by this")]
    public float DamageModifier;

    public override ContentManager.Type Type { get { return ContentManager.Type.Champion; } }

    public string HeroName;
    public string PrimaryPowerName;
    public string PrimaryPowerText;
    public string SecondaryPowerName;
    public string SecondaryPowerText;

    public GameObject VictoryCamEffectPrefab = null;

    /// <summary>
    /// Performs an async load of all assets required to display this champion
    /// </summary>
    /// <param name="onLoadComplete">A delegate that gets called once all loading is complete (unless the load was aborted)</param>
    /// <returns>An iterator that can be used to early out from loading.</returns>
    protected override IEnumerator LoadInternal(System.Action<UnlockableItem> onLoadComplete)
    {
        // Same name that Unload releases.
        string bundleName = string.Format(ItemID.ID);

        // Cleared before the request so the wait loop below ends on this request's outcome only.
        m_error = false;
        ResourceLoader.Instance.RequestBundle(bundleName, OnBundleLoaded, true, false);

        // Ends once OnBundleLoaded has stored a bundle, or has set m_error after receiving null.
        while (m_loadedBundle==null && !m_error)
        {
            yield return null;
        }

        // Without a bundle, the prefab and audio steps are skipped, but the callback below still
        // runs.
        if (m_loadedBundle!=null)
        {
            // create a generalised load request so we don't wait for one asset to finish loading before kicking off the other
            AssetBundleRequest assetLoadRequest = m_loadedBundle.LoadAssetAsync(ChampionPrefabName, typeof(GameObject));

            yield return assetLoadRequest;

            if(assetLoadRequest.asset!=null)
            {
                Logger.Log("Asset " + ChampionPrefabName + " loaded from bundle " + bundleName);
                // A failed lookup leaves any previously assigned prefab in place.
                ChampionPrefab = assetLoadRequest.asset as GameObject;
            }
            else
            {
                Logger.Log("Failed to load asset " + ChampionPrefabName + " from bundle " + bundleName);
            }

            // Must run before WaitForAudioLoad, which reads the AttackSFX and GetHitSFX arrays
            // created here.
            yield return LoadAudio();

            yield return WaitForAudioLoad();
        }

        // Null when the load was started through LoadCoroutine.
        if (null != onLoadComplete)
        {
            onLoadComplete(this);
        }
    }

    /// <summary>
    /// Starts the three single clips together, then loads the numbered attack and hit clips one at
    /// a time.
    /// </summary>
    IEnumerator LoadAudio()
    {
        if (m_loadedBundle!=null)
        {
            string introPath = string.Format("{0}_{1}_{2}.wav", SFXPrefix, SFXBaseName, SFXIntroName);
            string outroPath = string.Format("{0}_{1}_{2}.wav", SFXPrefix, SFXBaseName, SFXOutroName);
            string KOPath = string.Format("{0}_{1}_{2}.wav", SFXPrefix, SFXBaseName, SFXKOName);

            AssetBundleRequest introRequest = m_loadedBundle.LoadAssetAsync(introPath, typeof (AudioClip));
            AssetBundleRequest outroRequest = m_loadedBundle.LoadAssetAsync(outroPath, typeof (AudioClip));
            AssetBundleRequest koRequest = m_loadedBundle.LoadAssetAsync(KOPath, typeof(AudioClip));

            // All three requests were started before the first yield, so they load concurrently;
            // these yields only wait for each one in turn.
            yield return introRequest;
            yield return outroRequest;
            yield return koRequest;

            // A missing clip leaves the field's earlier value rather than setting it to null.
            if (null != introRequest.asset)
            {
                IntroSFX = introRequest.asset as AudioClip;
            }

            if (null != outroRequest.asset)
            {
                OutroSFX = outroRequest.asset as AudioClip;
            }

            if (null != koRequest.asset)
            {
                KOSFX = koRequest.asset as AudioClip;
            }

            AttackSFX = new AudioClip[NumAttackSFX];
            for (int i = 0; i < NumAttackSFX; ++i)
            {
                // i + 1 numbers the names from 1, so with NumAttackSFX of 5 the suffixes run _1 to
                // _5.
                string path = string.Format("{0}_{1}_{2}_{3}.wav", SFXPrefix, SFXBaseName, SFXAttackName, (i + 1));

                AssetBundleRequest request = m_loadedBundle.LoadAssetAsync(path, typeof(AudioClip));

                yield return request;

                if (request.asset != null)
                {
                    AttackSFX[i] = request.asset as AudioClip;
                }

                // The slot starts out null, so this warns exactly when the asset was missing or
                // was not an AudioClip.
                if (AttackSFX[i] == null)
                {
                    Logger.LogWarning("Failed to load " + path);
                }
            }

            // Same pattern as the attack clips, using the hit name and count.
            GetHitSFX = new AudioClip[NumGetHitSFX];
            for (int i = 0; i < NumGetHitSFX; ++i)
            {
                string path = string.Format("{0}_{1}_{2}_{3}.wav", SFXPrefix, SFXBaseName, SFXGetHitName, (i + 1));

                AssetBundleRequest request = m_loadedBundle.LoadAssetAsync(path, typeof (AudioClip));

                yield return request;

                if (request.asset != null)
                {
                    GetHitSFX[i] = request.asset as AudioClip;
                }

                if (GetHitSFX[i] == null)
                {
                    Logger.LogWarning("Failed to load " + path);
                }
            }
        }
    }

    /// <summary>
    /// Wait for audio to load, so that we don't have the VS screen load jump if it loads before
    /// the intro SFX play
    /// </summary>
    /// <returns>Standard Coroutine</returns>
    IEnumerator WaitForAudioLoad()
    {
        // add here the various audioclips you want to play on character load
        System.Collections.Generic.List<AudioClip> audioList = new System.Collections.Generic.List<AudioClip>();
        // Null clips are added here as well; the loop below skips them.
        audioList.Add(IntroSFX);
        audioList.Add(OutroSFX);
        audioList.Add(KOSFX);
        for (int c = 0; c < AttackSFX.Length; c++)
            audioList.Add(AttackSFX[c]);
        for (int c = 0; c < GetHitSFX.Length; c++)
            audioList.Add(GetHitSFX[c]);

        // Every non-null clip is played once; the half-second wait that follows is fixed
        // regardless of how many clips there are.
        foreach (AudioClip clip in audioList)
        {
            if (clip != null)
            {
                Utils.Play2DSoundSilent(clip); // silence the initial load so it doesn't get played halfway through
            }
        }
        // then wait a little bit
        yield return new WaitForSeconds(0.5f);
    }
}
