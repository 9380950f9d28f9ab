using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a player character's cropped SVG prefab and full SVG asset from the bundle named by its
/// item ID.
/// </summary>
public class CharacterContent : UnlockableItem
{
    public enum Gender
    {
        Male,
        Female
    };

    public GameObject CroppedSVGImage;
    public SVGImporter.SVGAsset FullSVGImage;
    public Sprite SmallPicture;
    public Sprite LargePicture;

    public string CroppedSVGPrefabName;
    public string FullSVGAssetName;
    public Gender CharacterGender;

    public Vector3 SVGPositionOffset;
    public Vector3 SVGScale;

    [Tooltip("Used on the VS intro screen when in single player mode")]
    public string SinglePlayerName;

    /// <summary>
    /// Whole percent, so 10 means a ten percent bonus.
    /// </summary>
    public int CoinBonusPercent;

    public override ContentManager.Type Type { get { return ContentManager.Type.Character; } }

    /// <summary>
    /// Performs an async load of all assets required to display this character
    /// </summary>
    /// <param name="onLoadComplete"></param>
    /// <returns>An iterator that can be used to early out from loading.</returns>
    protected override IEnumerator LoadInternal(System.Action<UnlockableItem> onLoadComplete)
    {
        string bundleName = string.Format(ItemID.ID);

        m_error = false;
        ResourceLoader.Instance.RequestBundle(bundleName, OnBundleLoaded, true, false);

        // Ends once the bundle arrives or OnBundleLoaded flags an error.
        while (m_loadedBundle==null && !m_error)
        {
            yield return null;
        }

        // On a failed bundle the callback still runs, with the images left null.
        if (!m_error)
        {
            // create a generalised load request so we don't wait for one asset to finish loading before kicking off the other
            AssetBundleRequest croppedSVGLoadRequest = m_loadedBundle.LoadAssetAsync(CroppedSVGPrefabName);
            AssetBundleRequest fullSVGLoadRequest = m_loadedBundle.LoadAssetAsync(FullSVGAssetName);

            yield return croppedSVGLoadRequest;
            yield return fullSVGLoadRequest;

            // The "as" casts give null for a missing asset or one of the wrong type; both cases
            // only log a warning.
            CroppedSVGImage = croppedSVGLoadRequest.asset as GameObject;
            FullSVGImage = fullSVGLoadRequest.asset as SVGImporter.SVGAsset;

            if(CroppedSVGImage==null)
            {
                Logger.LogWarning("Failed to load cropped SVG prefab: " + ItemID);
            }

            if(FullSVGImage == null)
            {
                Logger.LogWarning("Failed to load full SVG asset: " + ItemID);
            }
        }

        if (null != onLoadComplete)
        {
            onLoadComplete(this);
        }
    }
}
