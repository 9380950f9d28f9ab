/*
 * Loads an arena item's left and right prefabs from an asset bundle named after its ID, as the
 * Arena kind of unlockable content. LoadInternal runs as a coroutine. It requests the bundle, then
 * polls once per frame until the base-class fields m_loadedBundle or m_error change. After that it
 * loads the "_L" and "_R" assets and reports completion.
 */
using System.Collections;
using System;
using UnityEngine;

public class ArenaContent : UnlockableItem
{
    public GameObject   LeftArena;
    public GameObject   RightArena;
    public Sprite       CollectionPicture;
    public Sprite       PopupPicture;

    public override ContentManager.Type Type { get { return ContentManager.Type.Arena; } }

    protected override IEnumerator LoadInternal( Action<UnlockableItem> onLoadComplete )
    {
        string  bundleName  = string.Format(ItemID.ID);
        // Cleared before the request so that an error left by an earlier load doesn't end the wait
        // at once.
        m_error = false;

        ResourceLoader.Instance.RequestBundle(
            bundleName,
            OnBundleLoaded,
            true,
            false );

        while(m_loadedBundle == null && !m_error)
        {
            yield return null;
        }

        if(!m_error)
        {
            string   leftName     = string.Format( "{0}_L", ItemID.ID );
            // Both asset loads start before either is awaited, so they can run together; ID "x1"
            // gives "x1_L" and "x1_R".
            AssetBundleRequest  leftLoadRequest     = m_loadedBundle.LoadAssetAsync( leftName );

            string   rightName    = string.Format( "{0}_R", ItemID.ID );
            AssetBundleRequest  rightLoadRequest    = m_loadedBundle.LoadAssetAsync( rightName );

            yield return leftLoadRequest;
            yield return rightLoadRequest;

            LeftArena               = leftLoadRequest.asset as GameObject;
            RightArena              = rightLoadRequest.asset as GameObject;

            // A missing asset only logs a warning, and the field stays null.
            if( LeftArena == null )
            {
                Logger.LogWarning("Failed to load left arena from bundle");
            }

            if( RightArena == null )
            {
                Logger.LogWarning("Failed to load right arena from bundle");
            }
        }

        // Invoked on the error path too, so callers must check LeftArena and RightArena
        // themselves.
        if( onLoadComplete != null )
        {
            onLoadComplete( this );
        }
    }
}
