using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue of content: one UnlockableItem per track, character, champion and arena, held by the
/// children of this object (the content manager prefab that Game instantiates).
/// </summary>
public class ContentManager : MonoBehaviour
{
    /// <summary>UnlockableItemPanel indexes its prefabs by this, so the order stays.</summary>
    public enum Type
    {
        Invalid,
        Track,
        Character,
        Champion,
        Arena
    }

    public static ContentManager Instance { get; private set; }

    private readonly Dictionary<AssetID, UnlockableItem> m_items = new Dictionary<AssetID, UnlockableItem>(new AssetIDComparer());
    private readonly List<UnlockableItem> m_catalogue = new List<UnlockableItem>();

    private void Awake()
    {
        Instance = this;
        foreach (UnlockableItem item in GetComponentsInChildren<UnlockableItem>(true))
        {
            m_items[item.ItemID] = item;
            m_catalogue.Add(item);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>The item, found by its ID alone when the ID carries a variant (a track's difficulty).</summary>
    public UnlockableItem GetItem(AssetID id)
    {
        UnlockableItem item;
        if (id == null || !(m_items.TryGetValue(id, out item) || m_items.TryGetValue(new AssetID(id.ID), out item)))
        {
            return null;
        }
        return item;
    }

    /// <summary>True for an item in the catalogue whose content is on the device.</summary>
    public bool IsAvailable(AssetID id)
    {
        UnlockableItem item = GetItem(id);
        return item != null && (!item.DownloadOnDemand || item.Downloaded);
    }

    public List<AssetID> GetAllIDsForType(Type type)
    {
        List<AssetID> ids = new List<AssetID>();
        foreach (UnlockableItem item in m_catalogue)
        {
            if (item.Type == type)
            {
                ids.Add(item.ItemID);
            }
        }
        return ids;
    }

    public UnlockableItem.Quality GetItemQuality(AssetID id)
    {
        UnlockableItem item = GetItem(id);
        return item == null ? UnlockableItem.Quality.Common : item.ItemQuality;
    }

    /// <summary>Loads what the menus show before the title: every track's description and album art.</summary>
    public IEnumerator PreloadAssets()
    {
        foreach (UnlockableItem item in m_catalogue)
        {
            if (item.Type == Type.Track)
            {
                yield return item.LoadCoroutine();
            }
        }
    }
}
