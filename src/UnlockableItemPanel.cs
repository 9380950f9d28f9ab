/*
 * Builds and keeps up to date a grid of item buttons for one content type and quality. Populate
 * clears the old buttons and sizes the panel. It then creates one button per frame as a coroutine,
 * placing each by index and wiring the panel's callbacks into it. OnItemSelected, Refresh and
 * RefreshUseStatus later walk the created buttons to update selection, lock and in-use state. An
 * item shows as unlocked if progression says so or if its id is in UnlockOverrides.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UnlockableItemPanel : MonoBehaviour
{
    public delegate void ItemInteractionDelegate( AssetID asset );

    [SerializeField]
    private GameObject[] m_itemPrefabs;
    [SerializeField]
    private Vector2 m_spacing;
    [SerializeField]
    private int m_numHorizontal;

    public UnlockableItem.Quality m_quality;
    /// <summary>
    /// Ids in this list show as unlocked whatever the saved progression says. The list must be
    /// assigned, because ShowItemUnlocked calls Contains on it.
    /// </summary>
    public List<AssetID> UnlockOverrides;

    [SerializeField]
    private RectTransform m_itemHolder;
    [SerializeField]
    private int m_numColumns;

    public ContentManager.Type ItemType;

    private List<GameObject> m_instantiatedItems;
    private AssetID m_currentSelection;
    /// <summary>
    /// These are combined into each button during SetupButton. Because delegates are immutable,
    /// assigning new ones after Populate does not reach buttons already built.
    /// </summary>
    public ItemInteractionDelegate ItemSelectedCallback;
    public ItemInteractionDelegate ItemUsedCallback;
    public ItemInteractionDelegate ItemUnlockCallback;

    public IEnumerator Populate( List<UnlockableItem> items )
    {
        Clear();

        m_instantiatedItems = new List<GameObject>();

        // The row count is count divided by m_numHorizontal, rounded up, plus one spare row, with
        // a minimum of 2. For example, 7 items at 3 per row give 3 + 1 = 4 rows, and 0 items give
        // 2.
        int numRows = (items.Count + (m_numHorizontal - 1)) / m_numHorizontal;
        numRows++;
        numRows = Mathf.Max(new[] { numRows, 2, numRows });
        SetPanelHeight(numRows);

        for (int i = 0; i < items.Count; ++i)
        {
                // The item type's integer value indexes m_itemPrefabs, so the prefab array must
                // follow the order of ContentManager.Type.
                GameObject gObj = Instantiate(m_itemPrefabs[(int)ItemType]);
                gObj.transform.SetParent(m_itemHolder, false);
                // Columns step right by spacing.x, and integer division makes -i / m_numHorizontal
                // the negated row index. For example, i = 4 at 3 per row sits at column 1, row -1.
                var pos = new Vector2((i % m_numHorizontal) * m_spacing.x, (-i / m_numHorizontal) * m_spacing.y);
                var rectTransform = gObj.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = pos;
                m_instantiatedItems.Add(gObj);
                
                var unlockableItemButton = gObj.GetComponent<UnlockableItemButton>();
                if (unlockableItemButton != null)
                {
                    Transition[] transitions = gObj.GetComponentsInChildren<Transition>();
                    for (int p = 0; p < transitions.Length; ++p)
                    {
                        if (!transitions[p].Automatic)
                        {
                           transitions[p].ResetInitialValues();
                        }
                    }

                    SetupButton(unlockableItemButton, items[i]);
                }

                // Yielding after each button spreads creation over frames, one button per frame,
                // so callers must run this with StartCoroutine.
                yield return null;
        }
    }

    public void Clear()
    {
        if (m_instantiatedItems != null)
        {
            for (int i = 0; i < m_instantiatedItems.Count; ++i)
            {
                Destroy( m_instantiatedItems[i] );
            }
            m_instantiatedItems.Clear();
            // After Clear the list is null, so OnItemSelected, Refresh and RefreshUseStatus must
            // not run until Populate has started again.
            m_instantiatedItems = null;
        }
    }

    private void SetupButton( UnlockableItemButton button, UnlockableItem item )
    {
        button.ItemAssetID = item.ItemID;
        button.SelectedCallback += ItemSelectedCallback;
        button.UsedCallback += ItemUsedCallback;
        button.UnlockCallback += ItemUnlockCallback;

        button.BackgroundQuality = m_quality;
        button.BackgroundGlowColour = BackgroundGlowColours[(int)m_quality];
        button.IsNew = PlayerProgression.IsItemRecentlyUnlocked( item.ItemID );

        switch (item.Type)
        {
            case ContentManager.Type.Character:
                {
                    CharacterContent character = (CharacterContent)item;
                    button.Name = Localisation.LocString(character.ItemName);
                    button.Picture = character.LargePicture;
                    button.Unlocked = ShowItemUnlocked(item.ItemID);
                    button.InUse = item.ItemID == GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex];
                    button.Selected = false;
                    button.ShowTitle = true;
                }
                break;
            case ContentManager.Type.Champion:
                {
                    ChampionContent champion = (ChampionContent)item;
                    string fullHeroName           = Localisation.LocString(champion.HeroName);
                    // A hero name containing a bracket is split just before it, so "Name (Game)"
                    // becomes "Name " and "(Game)" on two lines. A name without a bracket is used
                    // whole.
                    int    openParenthesisPosition = fullHeroName.IndexOf("(");
                    if (openParenthesisPosition >= 0)
                    {
                        string name = fullHeroName.Substring(0, openParenthesisPosition);
                        string game = fullHeroName.Substring(openParenthesisPosition);

                        button.Name = $"{name}\n{game}"; 
                    }
                    else
                    {
                        button.Name = fullHeroName;
                    }
                    button.Picture = champion.Picture;
                    button.Unlocked = ShowItemUnlocked(item.ItemID);
                    button.InUse = item.ItemID == GameData.Instance.Champions[GameData.Instance.ContentSelectorPlayerIndex];
                    button.Selected = false;
                    button.ShowTitle = true;
                }
                break;
            case ContentManager.Type.Arena:
                {
                    ArenaContent arena = (ArenaContent)item;
                    button.Name = Localisation.LocString(arena.ItemName);
                    button.Picture = arena.CollectionPicture;
                    button.Unlocked = ShowItemUnlocked(item.ItemID);
                    button.InUse = item.ItemID == GameData.Instance.Arenas[GameData.Instance.ContentSelectorPlayerIndex];
                    button.Selected = false;
                    button.ShowTitle = true;
                }
                break;
            
            default:
                Logger.LogWarning("Unknown item type");
                break;
        }
    }

    public void OnItemSelected( AssetID assetID )
    {
        m_currentSelection = assetID;
        for (int i = 0; i < m_instantiatedItems.Count; ++i)
        {
            var item = m_instantiatedItems[i].GetComponent<UnlockableItemButton>();
            // Each button whose id matches is selected and every other one is deselected, which
            // may play its ease-out.
            item.Selected = item.ItemAssetID == m_currentSelection;
        }
    }

    public void Refresh( AssetID assetID )
    {
        for (int i = 0; i < m_instantiatedItems.Count; ++i)
        {
            var item = m_instantiatedItems[i].GetComponent<UnlockableItemButton>();
            if (item.ItemAssetID == assetID)
            {
                item.Unlocked = ShowItemUnlocked( assetID );
                item.InUse = false;
                // After an unlock, the matching button's lock state is read again and the button
                // is left selected but not in use, so if it now shows as unlocked its use button
                // appears.
                item.Selected = true;
            }
        }
    }

    public void RefreshUseStatus()
    {
        for (int i = 0; i < m_instantiatedItems.Count; ++i)
        {
            var item = m_instantiatedItems[i].GetComponent<UnlockableItemButton>();
            // A button counts as in use if its id matches the edited player's character, champion
            // or arena, and only in-use buttons stay selected.
            bool inUse = item.ItemAssetID == GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] ||
                 item.ItemAssetID == GameData.Instance.Champions[GameData.Instance.ContentSelectorPlayerIndex] ||
                 item.ItemAssetID == GameData.Instance.Arenas[GameData.Instance.ContentSelectorPlayerIndex];
            item.InUse = inUse;
            item.Selected = inUse;
        }
    }

    private void SetPanelHeight(int numRows)
    {
        // Height is rows times spacing.y, so 4 rows at 200 give 800. Only the y of sizeDelta
        // changes.
        float height = numRows * m_spacing.y;

        var rt = GetComponent<RectTransform>();
        var size = rt.sizeDelta;
        size.y = height;
        rt.sizeDelta = size;
    }

    
    private bool ShowItemUnlocked(AssetID asset)
    {
        return PlayerProgression.IsItemUnlocked(asset) || UnlockOverrides.Contains(asset);
    }

    public Color[] BackgroundColours;
    public Color[] BackgroundGlowColours;
}
