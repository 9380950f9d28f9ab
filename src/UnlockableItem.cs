/*
 * Base class for unlockable content: it holds shop and unlock data and the bundle and error state
 * that loading shares. Subclasses implement LoadInternal, which Load starts as a coroutine on this
 * object, while LoadCoroutine nests it in a caller's coroutine with no callback. OnBundleLoaded is
 * the callback passed to bundle requests.
 */
using System.Collections;
using UnityEngine;

public abstract class UnlockableItem : MonoBehaviour
{
    public enum Quality
    {
        Common = 0,
        Rare = 1,
        Epic = 2,
        Legendary = 3,
        Special = 4
    }

    public AssetID ItemID;
    public string ItemName;
    public Quality ItemQuality;
    public int ItemCost;
    public string ItemLockedText;
    public string ItemUnlockedText;
    public bool ItemCanBeUnlockedWithCoins;
    public bool ItemIsHidden;
    public bool DownloadOnDemand = false;
    public bool Downloaded = false;

    /// <summary>
    /// Set by OnBundleLoaded and cleared by Unload.
    /// </summary>
    protected AssetBundle m_loadedBundle;

    /// <summary>
    /// True when the last bundle callback received null.
    /// </summary>
    protected bool m_error;

    protected abstract IEnumerator LoadInternal(System.Action<UnlockableItem> onLoadComplete);

    public virtual ContentManager.Type Type { get { return ContentManager.Type.Invalid; } }

    public virtual void Load (System.Action<UnlockableItem> onLoadComplete = null)
    {
        // Runs on this MonoBehaviour, so the load stops if the object is deactivated or destroyed.
        StartCoroutine(LoadInternal(onLoadComplete));
    }

    public virtual string GetDownloadName()
    {
        return "Invalid";
    }

    public IEnumerator LoadCoroutine()
    {
        yield return LoadInternal(null);
    }

    public virtual void Unload()
    {
        // Same bundle name that the subclasses request.
        string bundleName = string.Format(ItemID.ID);

        ResourceLoader.Instance.ReleaseBundle(bundleName);
        // Cleared so that the next load waits for a freshly delivered bundle.
        m_loadedBundle = null;
    }

    protected virtual void OnBundleLoaded(AssetBundle bundle)
    {
        m_loadedBundle = bundle;
        // A null bundle marks failure, which ends the subclasses' wait loops.
        m_error = bundle==null;
    }
}
