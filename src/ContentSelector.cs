using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen of item panels, m_panels[i] holding the items of category m_indexToCategory[i]. Pressing an item
/// selects it; using it puts it in the GameData slot of ContentSelectorPlayerIndex (and, for the local
/// player, the saved selection); unlocking buys it with gold.
/// </summary>
public class ContentSelector : UIScreen
{
    [SerializeField]
    protected ContentManager.Type[] m_indexToCategory;
    [SerializeField]
    protected UnlockableItemPanel[] m_panels;

    protected bool m_disableSelectionSounds;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        for (int i = 0; i < m_panels.Length; i++)
        {
            // The callbacks are joined before Populate, which hands them to each button it makes.
            m_panels[i].ItemType = m_indexToCategory[i];
            m_panels[i].ItemSelectedCallback = OnItemSelected;
            m_panels[i].ItemUsedCallback = OnItemUsed;
            m_panels[i].ItemUnlockCallback = OnItemUnlock;

            List<UnlockableItem> items = new List<UnlockableItem>();
            foreach (AssetID id in ContentManager.Instance.GetAllIDsForType(m_indexToCategory[i]))
            {
                UnlockableItem item = ContentManager.Instance.GetItem(id);
                if (!item.ItemIsHidden)
                {
                    items.Add(item);
                }
            }
            StartCoroutine(m_panels[i].Populate(items));
        }

        OnCategorySelected(GetDefaultCategory());
    }

    protected virtual int GetDefaultCategory()
    {
        return 0;
    }

    public void OnCategorySelected(int category)
    {
        for (int i = 0; i < m_panels.Length; i++)
        {
            m_panels[i].gameObject.SetActive(i == category);
        }
    }

    public virtual void OnItemSelected(AssetID asset)
    {
        if (!m_disableSelectionSounds)
        {
            PlayNeutralButtonSound();
        }
        for (int i = 0; i < m_panels.Length; i++)
        {
            m_panels[i].OnItemSelected(asset);
        }
    }

    public virtual void OnItemUsed(AssetID asset)
    {
        if (!m_disableSelectionSounds)
        {
            PlayForwardSound();
        }

        int player = GameData.Instance.ContentSelectorPlayerIndex;
        switch (ContentManager.Instance.GetItem(asset).Type)
        {
            case ContentManager.Type.Character:
                GameData.Instance.Characters[player] = asset;
                if (player == 1)
                {
                    PlayerProgression.SelectedCharacter = asset;
                }
                break;
            case ContentManager.Type.Champion:
                GameData.Instance.Champions[player] = asset;
                if (player == 1)
                {
                    PlayerProgression.SelectedChampion = asset;
                }
                break;
            case ContentManager.Type.Arena:
                GameData.Instance.Arenas[player] = asset;
                if (player == 1)
                {
                    PlayerProgression.SelectedArena = asset;
                }
                break;
        }

        for (int i = 0; i < m_panels.Length; i++)
        {
            m_panels[i].RefreshUseStatus();
        }
        MessageSystem.Send(Message.SaveDataChanged);
    }

    private void OnItemUnlock(AssetID asset)
    {
        UnlockableItem item = ContentManager.Instance.GetItem(asset);
        if (!item.ItemCanBeUnlockedWithCoins || PlayerProgression.Gold < item.ItemCost)
        {
            Logger.Log(string.Format("Can't unlock {0}: it costs {1}, the player has {2}", asset, item.ItemCost, PlayerProgression.Gold));
            PlayNegativeButtonSound();
            return;
        }

        PlayForwardSound();
        PlayerProgression.Gold -= item.ItemCost;
        PlayerProgression.UnlockItem(asset);
        PlayerProgression.ClearRecentlyUnlockedStatus(asset);
        MessageSystem.Send(Message.SaveDataChanged);

        for (int i = 0; i < m_panels.Length; i++)
        {
            m_panels[i].Refresh(asset);
        }
    }

    public virtual void OnBackPressed()
    {
        RequestScreenBack();
    }

    /// <summary>
    /// The avatar is the last choice before a match (SelectAvatar's forward returns to the mode menu): in a
    /// local duel the other player (slot 0) chooses next, otherwise the match starts.
    /// </summary>
    public void OnFightPressed()
    {
        PlayForwardSound();
        if (GameData.Instance.CurrentMode == GameData.GameMode.LocalDuel && GameData.Instance.ContentSelectorPlayerIndex == 1)
        {
            GameData.Instance.ContentSelectorPlayerIndex = 0;
            RequestScreenChange("Personalise");
        }
        else
        {
            GameData.Instance.ContentSelectorPlayerIndex = 1;
            RequestStateChange("Gameplay");
        }
    }

    /// <summary>Unlocked for the player, or shown unlocked by a panel's UnlockOverrides (promotional items).</summary>
    protected bool ShowItemUnlocked(AssetID asset)
    {
        if (PlayerProgression.IsItemUnlocked(asset))
        {
            return true;
        }
        for (int i = 0; i < m_panels.Length; i++)
        {
            if (m_panels[i].UnlockOverrides.Contains(asset))
            {
                return true;
            }
        }
        return false;
    }
}
