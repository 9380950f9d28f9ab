/*
 * Keeps one reference-counted record per bundle name, so repeated requests share a single load. It
 * also serialises Resources.UnloadUnusedAssets with other callers through a shared busy flag.
 * RequestBundle answers at once from a loaded record, waits on one still loading, or creates a
 * record and starts LoadBundle; ReleaseBundle decrements the count and, at zero, unloads and
 * forgets the record. Callers that need exclusive use of the flag yield on Lock and must then call
 * Unlock, since nothing else clears a Lock. Awake sets the static instance, so it must run before
 * Instance is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Manages Resource.UnloadUnusedAssets and allows lazy loading of asset bundles.
/// </summary>
public class ResourceLoader : MonoBehaviour
{
    /// <summary>
    /// Shared state for one bundle. RefCount counts outstanding requests, and Loaded and Error are
    /// the two end states that waiters poll. DestroyAssetsOnUnload is fixed by the first request.
    /// </summary>
    private class AssetBundleEntry
    {
        public AssetBundle Bundle;
        public int RefCount;
        public bool Loaded;
        public string BundlePath;
        public bool Error;
        public bool DestroyAssetsOnUnload;
        public bool IsDLC;
    }

    private Dictionary<string, AssetBundleEntry> m_assetBundles;

    private static ResourceLoader s_instance;

    /// <summary>
    /// True while an unload or a Lock holder is active; waiters check it by polling once per frame.
    /// </summary>
    private bool m_operationInProgress;

    private void Awake()
    {
        s_instance = this;
        m_operationInProgress = false;
        m_assetBundles = new Dictionary<string, AssetBundleEntry>();
    }

    public static ResourceLoader Instance
    {
        get
        {
            return s_instance;
        }
    }

    #region Unused assets
    public void UnloadUnused()
    {
        StartCoroutine(UnloadInternal());
    }

    private IEnumerator UnloadInternal()
    {
        // Waits out a running unload or Lock holder before starting its own.
        while (m_operationInProgress == true)
        {
            yield return null;
        }

        m_operationInProgress = true;

        yield return Resources.UnloadUnusedAssets();

        m_operationInProgress = false;
    }

    /// <summary>
    /// Finishes once the flag is free and claims it; the caller must yield on this coroutine, then
    /// call Unlock.
    /// </summary>
    public IEnumerator Lock()
    {
        while (m_operationInProgress == true)
        {
            yield return null;
        }
        m_operationInProgress = true;
    }

    public void Unlock()
    {
        m_operationInProgress = false;
    }
    #endregion

    #region Asset bundles
    /// <summary>
    /// The bundle name maps to a lower-cased file name, but the dictionary key keeps the caller's
    /// case, so names that differ only in case get separate records.
    /// </summary>
    public void RequestBundle(string bundleName, System.Action<AssetBundle> onComplete, bool destroyAssetsOnUnload, bool isDLC)
    {
        // Do we have it already?
        if(m_assetBundles.ContainsKey(bundleName))
        {
            AssetBundleEntry bundleRecord = m_assetBundles[bundleName];

            // Sanity check that destroy behaviour is correct.
            if(destroyAssetsOnUnload != bundleRecord.DestroyAssetsOnUnload)
            {
                // Only warns; the record keeps the first request's flag.
                Logger.LogWarning(LogChannel.AssetBundles, "Destroy assets on unload behaviour is different, bundle " + bundleName);
            }

            if(bundleRecord.Loaded == true)
            {
                // It has loaded. Just increment reference count
                bundleRecord.RefCount++;
                Logger.Log(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Bundle {0} is already loaded, refcount now {1}", bundleName, bundleRecord.RefCount));
                // In this case the callback runs synchronously inside RequestBundle; in the other
                // cases it runs from a coroutine on a later frame.
                onComplete(bundleRecord.Bundle);
            }
            else
            {
                // This is in progress, wait for it
                bundleRecord.RefCount++;
                Logger.Log(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Bundle {0} is loading, refcount now {1}", bundleName, bundleRecord.RefCount));
                StartCoroutine(WaitForBundleLoad(bundleRecord, onComplete));
            }
        }
        else
        {
            // Create new entry
            AssetBundleEntry bundleRecord = new AssetBundleEntry();

            bundleRecord.IsDLC = isDLC;

            if(isDLC)
            {
                // DLC bundles are read from persistent storage through a file URL, and base-game
                // bundles from streaming assets, both through WWW in LoadBundle.
                bundleRecord.BundlePath = string.Format("file://{0}/{1}",OurStorage.persistentDataPath, bundleName.ToLower());
            }
            else
            {
                bundleRecord.BundlePath = string.Format("{0}/{1}", Application.streamingAssetsPath, bundleName.ToLower());
            }

            bundleRecord.RefCount = 1;
            bundleRecord.DestroyAssetsOnUnload = destroyAssetsOnUnload;
            Logger.Log(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Loading bundle {0}, refcount {1}", bundleRecord.BundlePath, bundleRecord.RefCount));
            // Recorded before loading starts, so concurrent requests for the same name join this
            // record instead of loading again.
            m_assetBundles.Add(bundleName, bundleRecord);

            StartCoroutine(LoadBundle(bundleRecord, onComplete));
        }
    }

    public void ReleaseBundle(string bundleName)
    {
        // Do we have it?
        if(m_assetBundles.ContainsKey(bundleName))
        {
            AssetBundleEntry bundleRecord = m_assetBundles[bundleName];

            bundleRecord.RefCount--;
            // At zero the entry is dropped, and the next request loads from disk again. A failed
            // entry has no Bundle and is only removed; one still loading unloads when it completes.
            if(bundleRecord.RefCount <= 0)
            {
                // Remove bundle

                if(bundleRecord.Bundle != null)
                {
                    Logger.Log(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Unloading bundle {0} as refcount is now {1}", bundleRecord.BundlePath, bundleRecord.RefCount));
                    bundleRecord.Bundle.Unload(bundleRecord.DestroyAssetsOnUnload);
                }

                // Removing a still-loading record leaves LoadBundle holding it; its RefCount of
                // zero is what tells LoadBundle to unload on completion.
                m_assetBundles.Remove(bundleName);
            }
            else
            {
                Logger.Log(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Bundle {0} refcount now {1}", bundleRecord.BundlePath, bundleRecord.RefCount));
            }
        }
        else
        {
            Logger.LogWarning(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Release request on {0}, but I don't have that bundle", bundleName));
        }
    }

    private IEnumerator LoadBundle(AssetBundleEntry bundleRecord, System.Action<AssetBundle> onComplete)
    {
        using (WWW loadWWW = new WWW(bundleRecord.BundlePath))
        {
            yield return loadWWW;

            if (loadWWW.error != null)
            {
                Logger.LogWarning(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Bundle load for {0} failed with error {1}", bundleRecord.BundlePath, loadWWW.error));
                // The failed record stays in the dictionary, so later requests for this name wait
                // on it and get null until it is released to zero.
                bundleRecord.Error = true;
                if(onComplete != null)
                {
                    onComplete(null);
                }
            }
            else
            {
                // Setting Loaded ends the polling loop of every waiter on its next frame.
                bundleRecord.Loaded = true;
                bundleRecord.Bundle = loadWWW.assetBundle;
                // Every reference was released while loading, so the dropped entry's bundle goes too.
                if (bundleRecord.RefCount <= 0 && bundleRecord.Bundle != null)
                {
                    bundleRecord.Bundle.Unload(bundleRecord.DestroyAssetsOnUnload);
                    bundleRecord.Bundle = null;
                }
                
                if(onComplete != null)
                {
                    // After the refcount-zero unload this passes null, so the original caller gets
                    // null, as on failure.
                    onComplete(bundleRecord.Bundle);
                }
            }
        }
    }

    private IEnumerator WaitForBundleLoad(AssetBundleEntry bundleRecord, System.Action<AssetBundle> onComplete)
    {
        // Polls each frame until LoadBundle reaches one of its two end states.
        while ((bundleRecord.Loaded == false) && (bundleRecord.Error == false))
        {
            yield return null;
        }

        if (bundleRecord.Error == true)
        {
            Logger.LogWarning(LogChannel.AssetBundles, string.Format("BUNDLE LOADER: Was waiting for bundle {0} to load, but it failed", bundleRecord.BundlePath));
            if(onComplete != null)
            {
                onComplete(null);
            }
        }
        else if( onComplete != null )
        {
            onComplete(bundleRecord.Bundle);
        }
    }
    #endregion
}
