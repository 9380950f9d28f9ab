using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Avatar picker for the player slot at ContentSelectorPlayerIndex; writes the choice into
/// GameData.Characters for that slot.
/// </summary>
public class SelectAvatar : ContentSelector
{
    [SerializeField]
    private GameObject m_nextButton;

    override public void OnScreenEnter()
    {
        TutorialManager.Show(Tutorial.ProfilePicture);

        // Sanity check - if the selector is in an invalid state that would have reset, reset it to a default
        List<AssetID> unlockedCharacters = PlayerProgression.GetUnlockedItems(ContentManager.Type.Character);
        // Reset runs before base.OnScreenEnter so the base selector starts from a valid character.
        AssetID characterId = GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex];

        if (characterId == null || characterId == AssetID.Invalid)
        {
            if (unlockedCharacters != null && unlockedCharacters.Count > 0)
            {
                GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] = unlockedCharacters[0];
            }
            else
            {
                Logger.LogWarning("There are no unlocked portraits, this shouldn't ever happen!");
            }
        }

        // A slot with no champion or no arena gets the first unlocked one in the same way
        ResetToFirstUnlocked(GameData.Instance.Champions, ContentManager.Type.Champion);
        ResetToFirstUnlocked(GameData.Instance.Arenas, ContentManager.Type.Arena);

        base.OnScreenEnter();

        MessageSystem.Send(Message.ShowFELogo, false);
        MessageSystem.Send(Message.ShowFENewsTicker, false);
        MessageSystem.Send(Message.ShowFETitleBar, false);
        MessageSystem.Send(Message.ShowTitleBarButtons, false);
        MessageSystem.Send(Message.ShowFELeftSocialButtons, false);
        MessageSystem.Send(Message.ShowFERightSocialButtons, false);
        MessageSystem.Send(Message.ShowFEGroupSocialButtons, false);
        MessageSystem.Send(Message.ShowFEBackground, false);

        // Find the character category wherever it sits and select it
        for (int i = 0; i < m_indexToCategory.Length; i++)
        {
            if (m_indexToCategory[i] == ContentManager.Type.Character)
            {
                OnCategorySelected(i);
                break;
            }
        }

        // The next button shows only when the slot already holds a character.
        if (GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] != AssetID.Invalid)
        {
            m_nextButton.SetActive(true);
            Utils.TriggerNonAutoTransitions(m_nextButton, Transition.Type.EaseIn);
        }
        else
        {
            m_nextButton.SetActive(false);
        }
    }

    private static void ResetToFirstUnlocked(AssetID[] slots, ContentManager.Type type)
    {
        int player = GameData.Instance.ContentSelectorPlayerIndex;
        if (slots[player] == null || slots[player] == AssetID.Invalid)
        {
            List<AssetID> unlocked = PlayerProgression.GetUnlockedItems(type);
            if (unlocked.Count > 0)
            {
                slots[player] = unlocked[0];
            }
        }
    }

    protected override int GetDefaultCategory()
    {
        // Look for the character category, falling back to the first category (index 0)
        int defaultCategory = 0;
        for (int i = 0; i < m_indexToCategory.Length; i++)
        {
            if (m_indexToCategory[i] == ContentManager.Type.Character)
            {
                defaultCategory = i;
                break;
            }
        }
        return defaultCategory;
    }

    override public void OnItemSelected(AssetID asset)
    {
        if (asset != AssetID.Invalid && asset != null)
        {
            // A champion or an arena takes its own slot and leaves the character where it is.
            AssetID oldAsset = IsCharacter(asset) ? GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] : AssetID.Invalid;

            if (oldAsset != AssetID.Invalid)
            {
                // Cleared before refreshing panels so the old asset displays as back in the pool
                // rather than as selected.
                GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] = AssetID.Invalid;

                // Update that item to reflect being back in the category pool
                for (int i = 0; i < m_panels.Length; i++)
                {
                    m_panels[i].Refresh(oldAsset);
                }
            }

            // Locked items can be previewed but do not become the slot's character, and they hide
            // the next button.
            if (ShowItemUnlocked(asset))
            {
                OnItemUsed(asset);

                if (!m_nextButton.activeSelf)
                {
                    m_nextButton.SetActive(true);
                    Utils.TriggerNonAutoTransitions(m_nextButton, Transition.Type.EaseIn);
                }
            }
            else
            {
                m_nextButton.SetActive(false);
            }

            base.OnItemSelected(asset);
        }
    }

    override public void OnItemUsed(AssetID asset)
    {
        // Suppress selection sounds while the base class uses the item
        bool disableSelectionSounds = m_disableSelectionSounds;
        m_disableSelectionSounds = true;
        base.OnItemUsed(asset);
        m_disableSelectionSounds = disableSelectionSounds;

        // Set corresponding local player character
        if (IsCharacter(asset))
        {
            GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] = asset;
        }

        MessageSystem.Send(Message.SaveDataChanged);
    }

    private static bool IsCharacter(AssetID asset)
    {
        return ContentManager.Instance.GetItem(asset).Type == ContentManager.Type.Character;
    }

    override public void OnBackPressed()
    {
        PlayBackSound();

        // Reset the assetID selected for the current player
        AssetID selectedID = GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex];
        GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex] = AssetID.Invalid;

        // For slot 1, a character picked but never unlocked is also cleared from the global
        // selection so cancel leaves no promotional pick behind.
        if (GameData.Instance.ContentSelectorPlayerIndex == 1 && !PlayerProgression.IsItemUnlocked(selectedID))
        {
            // Reset the character - we use the global one - also selected even if not unlocked
            // promotional choice and can confuse on cancel
            PlayerProgression.SelectedCharacter = AssetID.Invalid; 
        }

        // If player 2 then go back to player 1
        if (GameData.Instance.CurrentMode == GameData.GameMode.LocalDuel && GameData.Instance.ContentSelectorPlayerIndex == 0)
        {
            GameData.Instance.ContentSelectorPlayerIndex = 1;
            MessageSystem.Send(Message.SaveDataChanged);

            ScreenControl.RequestScreenChange("ModeSelect");
        }
        else
        {
            ScreenControl.RequestScreenBack();
        }
    }

    public void OnForwardPressed()
    {
        PlayForwardSound();

        // Only slot 1 commits to the global profile; the chosen character is unlocked and becomes
        // SelectedCharacter, which may be Invalid if nothing was picked.
        if(GameData.Instance.ContentSelectorPlayerIndex == 1)
        {
            AssetID characterID = GameData.Instance.Characters[GameData.Instance.ContentSelectorPlayerIndex];
            PlayerProgression.UnlockItem(characterID);
            PlayerProgression.ClearRecentlyUnlockedStatus(characterID);

            // Player has always selected a character - unlock it in case it
            // came from Promotional (those are auto unlocked) - if they havnt selected it's blank (invalid)
            // also plays nice with online mode, as there's no way to go back from customisation screen
            // in online play
            PlayerProgression.SelectedCharacter = characterID;
        }

        // Other modes go on to mode select
        if (GameData.Instance.CurrentMode == GameData.GameMode.LocalDuel)
        {
            ScreenControl.RequestScreenChange("Personalise");
        }
        else
        {
            ScreenControl.RequestScreenChange("ModeSelect");
        }
    }
}
