/*
 * Builds the front end's prefabs in code: the menu screens registered under Screens/ paths, and
 * the FrontEnd state with its frame. Buttons are wired to screen methods by name, often with an
 * argument such as a target screen name, a GameMode cast to int, a step of -1 or +1, or a category
 * index. Frame parts are made by Chrome, which attaches a ShowOnMessage listening for one show
 * message and optional hide messages. The Personalise and Collection screens share Selector, which
 * builds one panel per content category; each panel's five item slots reuse a single Cell prefab
 * whose NamedAfterItem renames each created cell after its item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The front end's prefabs: the FrontEnd state with its frame (logo, title bar with the player's name and
/// picture, background, social buttons), and the title, mode select, track and difficulty, AI battle,
/// avatar ("Personalise") and collection screens.
/// </summary>
public static class FrontEndPrefabs
{
    public static void RegisterResources()
    {
        Resources.Register("Screens/TitleScreen", Prefabs.ScreenPrefab<TitleScreen>("TitleScreen", screen =>
        {
            // Each button passes the name of the screen to open to RequestScreenChange.
            Inspector.Button(screen.transform, "Play", screen, "RequestScreenChange", "ModeSelect");
            Inspector.Button(screen.transform, "Collection", screen, "RequestScreenChange", "Collection");
            Inspector.Button(screen.transform, "Profile", screen, "RequestScreenChange", "Profile");
            Inspector.Button(screen.transform, "Groups", screen, "RequestScreenChange", "GroupStatusCheck");
            Inspector.Button(screen.transform, "Credits", screen, "RequestScreenChange", "Credits");
            Inspector.Button(screen.transform, "Summon", screen, "RequestScreenChange", "Summon");
        }));
        Resources.Register("Screens/ModeSelect", Prefabs.ScreenPrefab<ModeSelect>("ModeSelect", screen =>
        {
            Transform t = screen.transform;
            Inspector.Button(t, "Solo", screen, "ModeSelected", (int)GameData.GameMode.Solo);
            Inspector.Set(screen, "m_onlineDuelButtonActive", Inspector.Button(t, "OnlineDuel", screen, "ModeSelected", (int)GameData.GameMode.OnlineDuel).gameObject);
            Inspector.Set(screen, "m_onlineDuelButtonDisabled", Inspector.Child(t, "OnlineDuelLocked"));
            Inspector.Set(screen, "m_localDuelButtonActive", Inspector.Button(t, "LocalDuel", screen, "ModeSelected", (int)GameData.GameMode.LocalDuel).gameObject);
            Inspector.Set(screen, "m_localDuelButtonDisabled", Inspector.Child(t, "LocalDuelLocked"));
            Inspector.Set(screen, "m_aiTestButton", Inspector.Button(t, "AIBattle", screen, "ModeSelected", (int)GameData.GameMode.AIBattle).gameObject);
            Inspector.Button(t, "Back", screen, "OnBackPressed");
        }));
        Resources.Register("Screens/TrackDifficultySelect", Prefabs.ScreenPrefab<TrackDifficultySelect>("TrackDifficultySelect", screen =>
        {
            Transform t = screen.transform;
            Inspector.Set(screen, "m_trackName", Inspector.Child<TextMeshProUGUI>(t, "TrackName"));
            // PrevTrack and NextTrack step the track by -1 and +1.
            Inspector.Button(t, "PrevTrack", screen, "OnTrackChanged", -1);
            Inspector.Button(t, "NextTrack", screen, "OnTrackChanged", 1);
            string[] difficulties = { "Easy", "Medium", "Hard" };
            // Select's index gives each button its difficulty number: Easy is 0, Medium 1 and Hard
            // 2. The array keeps that order.
            Inspector.Set(screen, "m_difficultyButtons", difficulties.Select((name, i) => Inspector.Button(t, name, screen, "OnDifficultySelected", i).gameObject).ToArray());
            Inspector.Button(t, "Back", screen, "RequestScreenBack");
        }));
        Resources.Register("Screens/AIBattleSetup", Prefabs.ScreenPrefab<AIBattleSetup>("AIBattleSetup", screen =>
        {
            // Preset passes true and Unlocked passes false to the same handler.
            Inspector.Button(screen.transform, "Preset", screen, "OnOpponentSelected", true);
            Inspector.Button(screen.transform, "Unlocked", screen, "OnOpponentSelected", false);
            Inspector.Button(screen.transform, "Back", screen, "RequestScreenBack");
        }));
        Resources.Register("Screens/Personalise", Prefabs.ScreenPrefab<SelectAvatar>("Personalise", screen =>
        {
            // The three categories appear in the order Character, Champion, Arena, which fixes the
            // category indices used by the screen.
            Selector(screen, ContentManager.Type.Character, ContentManager.Type.Champion, ContentManager.Type.Arena);
            GameObject forward = Inspector.Child(screen.transform, "Forward");
            Inspector.Button(forward.transform, "Next", screen, "OnForwardPressed");
            Inspector.Button(forward.transform, "Fight", screen, "OnFightPressed");
            // m_nextButton holds the Forward container, which carries both the Next and Fight
            // buttons.
            Inspector.Set(screen, "m_nextButton", forward);
        }));
        Resources.Register("Screens/Collection", Prefabs.ScreenPrefab<CollectionScreen>("Collection", screen =>
        {
            Selector(screen, ContentManager.Type.Character, ContentManager.Type.Champion, ContentManager.Type.Arena);
        }));
    }

    /// <summary>The FrontEnd state: its frame, and the pause that tutorials shown in the front end hold.</summary>
    public static UIState State()
    {
        // The UIState is created as part of the prefab's components, so GetComponent inside the
        // callback already finds it. The first screen is LandingScreen.
        GameObject prefab = StandInEngine.Prefab("FrontEnd", go =>
        {
            go.GetComponent<UIState>().FirstScreen = "LandingScreen";
            Transform t = go.transform;
            Inspector.Child<PauseManager>(t, "PauseManager");
            Chrome(t, "Background", Message.ShowFEBackground);
            Chrome(t, "Logo", Message.ShowFELogo);
            Chrome(t, "NewsTicker", Message.ShowFENewsTicker);
            GameObject titleBar = Chrome(t, "TitleBar", Message.ShowFETitleBar);
            TopBarNameAndPicture nameAndPicture = titleBar.AddComponent<TopBarNameAndPicture>();
            Inspector.Set(nameAndPicture, "m_playerName", Inspector.Child<TextMeshProUGUI>(titleBar.transform, "PlayerName"));
            Inspector.Set(nameAndPicture, "m_playerPicture", Inspector.Child<Image>(titleBar.transform, "PlayerPicture"));
            // The title bar buttons are a child of the title bar, so they sit under it while
            // having their own show message.
            Chrome(titleBar.transform, "TitleBarButtons", Message.ShowTitleBarButtons);
            Chrome(t, "LeftSocialButtons", Message.ShowFELeftSocialButtons);
            Chrome(t, "RightSocialButtons", Message.ShowFERightSocialButtons);
            Chrome(t, "GroupSocialButtons", Message.ShowFEGroupSocialButtons);
        }, typeof(RectTransform), typeof(UIState));
        return prefab.GetComponent<UIState>();
    }

    /// <summary>A part of the frame that message shows or hides (and any of hideMessages hides).</summary>
    public static GameObject Chrome(Transform parent, string name, Message message, params Message[] hideMessages)
    {
        // When no hide messages are passed, params gives an empty array, so the part is hidden
        // only by whatever else acts on it.
        GameObject go = Inspector.Child(parent, name);
        ShowOnMessage show = go.AddComponent<ShowOnMessage>();
        Inspector.Set(show, "m_message", message);
        Inspector.Set(show, "m_hideMessages", hideMessages);
        return go;
    }

    /// <summary>A content selector's panels, one per category with the button that shows it, and its back button.</summary>
    private static void Selector(ContentSelector screen, params ContentManager.Type[] categories)
    {
        // m_indexToCategory and m_panels are parallel. The index i passed to OnCategorySelected
        // selects both the category and its panel.
        Inspector.Set(screen, "m_indexToCategory", categories);
        // Panel names are the category plus "Panel", for example Character gives CharacterPanel.
        // Category buttons add an "s", for example Characters.
        Inspector.Set(screen, "m_panels", categories.Select(category => Panel(screen.transform, category + "Panel")).ToArray());
        Inspector.Button(screen.transform, "Back", screen, "OnBackPressed");
        for (int i = 0; i < categories.Length; i++)
        {
            Inspector.Button(screen.transform, categories[i] + "s", screen, "OnCategorySelected", i);
        }
    }

    private static UnlockableItemPanel Panel(Transform parent, string name)
    {
        UnlockableItemPanel panel = Inspector.Child<UnlockableItemPanel>(parent, name);
        // Cell() runs once here, and Repeat copies that one reference, so all five slots hold the
        // same cell prefab.
        Inspector.Set(panel, "m_itemPrefabs", Enumerable.Repeat(Cell(), 5).ToArray());
        Inspector.Set(panel, "m_itemHolder", Inspector.Child<RectTransform>(panel.transform, "Items"));
        // Items are laid out three per row, 220 apart horizontally and 260 vertically.
        Inspector.Set(panel, "m_spacing", new Vector2(220f, 260f));
        Inspector.Set(panel, "m_numHorizontal", 3);
        panel.UnlockOverrides = new List<AssetID>();
        // Five glow colours, all white, one for each of the five item slots.
        panel.BackgroundGlowColours = Enumerable.Repeat(Color.white, 5).ToArray();
        return panel;
    }

    /// <summary>A grid cell: pressed to select; when selected, Use or Unlock with its price.</summary>
    private static GameObject Cell()
    {
        return StandInEngine.Prefab("Item", go =>
        {
            UnlockableItemButton cell = go.AddComponent<UnlockableItemButton>();
            // The whole cell is a button that calls OnPressed. Use and Unlock are separate buttons
            // inside the Selected child.
            go.AddComponent<Button>().onClick.AddPersistentListener(cell, "OnPressed");
            go.AddComponent<NamedAfterItem>();
            Transform t = go.transform;
            Inspector.Set(cell, "m_lockedRoot", Inspector.Child(t, "Locked"));
            Inspector.Set(cell, "m_unlockedRoot", Inspector.Child(t, "Unlocked"));
            Inspector.Set(cell, "m_lockedImage", Inspector.Child<Image>(t, "LockedPicture"));
            Inspector.Set(cell, "m_unlockedImage", Inspector.Child<Image>(t, "Picture"));
            GameObject title = Inspector.Child(t, "Title");
            Inspector.Set(cell, "m_topTitleRoot", title);
            Inspector.Set(cell, "m_name", Inspector.Child<TextMeshProUGUI>(title.transform, "Name"));
            Inspector.Set(cell, "m_tick", Inspector.Child(t, "Tick"));
            Inspector.Set(cell, "m_newBanner", Inspector.Child(t, "New"));
            Inspector.Set(cell, "m_multipleText", Inspector.Child<TextMeshProUGUI>(t, "Count"));
            GameObject selected = Inspector.Child(t, "Selected");
            Inspector.Set(cell, "m_selectedRoot", selected);
            Inspector.Set(cell, "m_selectedButton", Inspector.Child(selected.transform, "InUse"));
            Inspector.Set(cell, "m_useButton", Inspector.Button(selected.transform, "Use", cell, "OnUse").gameObject);
            Button unlock = Inspector.Button(selected.transform, "Unlock", cell, "OnUnlock");
            Inspector.Set(cell, "m_unlockButton", unlock.gameObject);
            // The price text is a child of the Unlock button.
            Inspector.Set(cell, "m_unlockPrice", Inspector.Child<TextMeshProUGUI>(unlock.transform, "Price"));
            Inspector.Set(cell, "m_priceIconText", "coins");
        }, typeof(RectTransform));
    }

    /// <summary>Names a cell after its item once its panel has set it up, so that "press ID" finds it.</summary>
    private class NamedAfterItem : MonoBehaviour
    {
        /// <summary>
        /// Runs at Start rather than at creation, so the item ID read is the one set on the
        /// UnlockableItemButton before the cell's first frame. Cell always adds that component
        /// alongside this one.
        /// </summary>
        private void Start()
        {
            name = GetComponent<UnlockableItemButton>().ItemAssetID.ID;
        }
    }
}
