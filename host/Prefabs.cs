/*
 * Assembles the game's UI and data objects in code. RegisterResources registers the core screens
 * under Screens/ keys and also calls the front-end, battle, group and reward registrations, so one
 * call fills the whole screen table. ScreenPrefab, MessagePopup and ChoicePopup share one pattern:
 * Prefab builds an object with the listed component types, the script is added, its fields are set
 * by name through Inspector, and ease-in and ease-out transitions are added last. ContentManager
 * and PlayerProgression fill their scripts from JSON data, and PopupManager gathers every popup,
 * including the group and reward ones, into one array.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The prefabs the game instantiates: Game's canvas, camera, popup manager and states, the popups, and the
/// screens that the states load by name from Resources/Screens.
/// </summary>
public static class Prefabs
{
    public static void RegisterResources()
    {
        // The landing screen's spinner is wired like the group status-check spinner: it gets its
        // own two transitions and is stored in m_spinner.
        Resources.Register("Screens/LandingScreen", ScreenPrefab<LandingScreen>("LandingScreen", screen =>
        {
            GameObject spinner = Inspector.Child(screen.transform, "Spinner");
            Inspector.Transition(spinner, Transition.Type.EaseIn, 0.25f, false);
            Inspector.Transition(spinner, Transition.Type.EaseOut, 0.25f, false);
            Inspector.Set(screen, "m_spinner", spinner);
        }));
        // Registrations run in order: the front-end screens come right after the landing screen,
        // and the battle, group and reward screens come after the core ones.
        FrontEndPrefabs.RegisterResources();
        Resources.Register("Screens/Profile", ScreenPrefab<PlayerProfile>("Profile", screen =>
        {
            // The name is reported through onEndEdit, so OnNameChanged runs when editing ends
            // rather than on every keystroke.
            TMP_InputField name = Inspector.Child<TMP_InputField>(screen.transform, "Name");
            name.onEndEdit.AddPersistentListener(screen, "OnNameChanged");
            Inspector.Set(screen, "m_playerName", name);
            Inspector.Set(screen, "m_playerRank", Inspector.Child<TextMeshProUGUI>(screen.transform, "Rank"));
            Inspector.Set(screen, "m_playerLevel", Inspector.Child<TextMeshProUGUI>(screen.transform, "Level"));
            Inspector.Set(screen, "m_playerWins", Inspector.Child<TextMeshProUGUI>(screen.transform, "Wins"));
            Inspector.Set(screen, "m_svgImage", Inspector.Child<SVGImporter.SVGImage>(screen.transform, "Character"));
            Inspector.Button(screen.transform, "Back", screen, "OnCancelPressed");
        }));
        Resources.Register("Screens/LoadingScreen", ScreenPrefab<LoadingScreen>("LoadingScreen"));
        // Credits is built by its own method below rather than by ScreenPrefab, because it needs a
        // separate entry prefab.
        Resources.Register("Screens/Credits", Credits());
        // Both disconnection screens get 3 as their timing value.
        Resources.Register("Screens/LostConnection", ScreenPrefab<LostConnection>("LostConnection", screen => Inspector.Set(screen, "m_displayTime", 3f)));
        BattlePrefabs.RegisterResources();
        GroupPrefabs.RegisterResources();
        RewardPrefabs.RegisterResources();
        Resources.Register("Screens/OpponentDisconnected", ScreenPrefab<OpponentDisconnected>("OpponentDisconnected", screen => Inspector.Set(screen, "m_screenDelay", 3f)));
    }

    /// <summary>The catalogue: one child per item of Resources/Data/Content, with Unlocks beside it.</summary>
    public static GameObject ContentManager()
    {
        return StandInEngine.Prefab("ContentManager", go =>
        {
            go.AddComponent<ContentManager>();
            // Unlocks is read from the Unlocks data before any content item is built.
            Inspector.FromJson(go.AddComponent<Unlocks>(), Inspector.Data("Unlocks"));
            // Content must be a JSON array. Each element needs Type and Fields properties, and
            // champions also need Ability; GetProperty throws KeyNotFoundException when a property
            // is missing.
            foreach (JsonElement entry in Inspector.Data("Content").EnumerateArray())
            {
                // The class is found by appending Content to Type, so a Type of Champion gives
                // ChampionContent. Assembly.GetType returns null for an unknown name, and
                // type.Name on the next line then throws.
                Type type = typeof(UnlockableItem).Assembly.GetType(entry.GetProperty("Type").GetString() + "Content");
                // The child is first named after its class and renamed to the item's ID once
                // FromJson has filled the fields, since the ID is only known after that.
                GameObject child = new GameObject(type.Name);
                child.transform.SetParent(go.transform, false);
                // FromJson's result is cast to UnlockableItem, so the named class must derive from
                // it.
                UnlockableItem item = (UnlockableItem)Inspector.FromJson(child.AddComponent(type), entry.GetProperty("Fields"));
                child.name = item.ItemID.ID;
                // Only champions take an ability from the entry's Ability property and register
                // their beast under the item ID and ChampionPrefabName.
                ChampionContent champion = item as ChampionContent;
                if (champion != null)
                {
                    champion.SpecialAbility = BattlePrefabs.Ability(entry.GetProperty("Ability"));
                    StandInEngine.RegisterBundleAsset(item.ItemID.ID, champion.ChampionPrefabName, BattlePrefabs.Beast(champion.ChampionPrefabName));
                }
                // The item's pictures are art: blank placeholders.
                foreach (FieldInfo field in type.GetFields())
                {
                    // GetFields with no flags returns only public fields, so private Sprite fields
                    // keep their values.
                    if (field.FieldType == typeof(Sprite))
                    {
                        field.SetValue(item, new Sprite());
                    }
                }
            }
        });
    }

    /// <summary>The progression, starting a new player with Resources/Data/NewPlayer.</summary>
    public static GameObject PlayerProgression()
    {
        // A new player's progression is filled from the NewPlayer data.
        return StandInEngine.Prefab("PlayerProgression", go => Inspector.FromJson(go.AddComponent<PlayerProgression>(), Inspector.Data("NewPlayer")));
    }

    public static GameObject Credits()
    {
        // The entry prefab is built once, before the Credits prefab, and handed to it as
        // m_entryPrefab.
        GameObject entry = StandInEngine.Prefab("CreditsEntry", go =>
        {
            CreditsEntry creditsEntry = go.AddComponent<CreditsEntry>();
            creditsEntry.Title = Inspector.Child<TextMeshProUGUI>(go.transform, "Title");
            creditsEntry.Details = Inspector.Child<TextMeshProUGUI>(go.transform, "Details");
        }, typeof(RectTransform));
        return StandInEngine.Prefab("Credits", go =>
        {
            Credits credits = go.AddComponent<Credits>();
            ScrollRect scroll = Inspector.Child<ScrollRect>(go.transform, "Scroll");
            // content is assigned before the fields are set, so m_contentRoot is the scroll view's
            // own content.
            scroll.content = Inspector.Child<RectTransform>(scroll.transform, "Content");
            Inspector.Set(credits, "m_scrollRect", scroll);
            Inspector.Set(credits, "m_contentRoot", scroll.content);
            Inspector.Set(credits, "m_entryPrefab", entry);
            // Index 0 is Music and index 1 is Game in both m_creditAssets and m_selectionLines,
            // matching the 0 and 1 that the Music and Game buttons pass to OnCategorySelected.
            Inspector.Set(credits, "m_creditAssets", new TextAsset[] { Resources.Load<TextAsset>("Credits/Music"), Resources.Load<TextAsset>("Credits/Game") });
            Inspector.Set(credits, "m_selectionLines", new GameObject[] { Inspector.Child(go.transform, "MusicLine"), Inspector.Child(go.transform, "GameLine") });
            Inspector.Set(credits, "m_scrollSpeed", 0.05f);
            Inspector.Set(credits, "m_startPadding", 1f);
            Inspector.Set(credits, "m_endPadding", 1f);
            Inspector.Button(go.transform, "Music", credits, "OnCategorySelected", 0);
            Inspector.Button(go.transform, "Game", credits, "OnCategorySelected", 1);
            // Back calls RequestScreenBack with no argument.
            Inspector.Button(go.transform, "Back", credits, "RequestScreenBack");
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
    }

    public static UIState State(string name, string firstScreen)
    {
        // There is no set-up callback. FirstScreen is set afterwards on the UIState that Prefab
        // added from the listed types.
        GameObject prefab = StandInEngine.Prefab(name, null, typeof(RectTransform), typeof(UIState));
        UIState state = prefab.GetComponent<UIState>();
        state.FirstScreen = firstScreen;
        return state;
    }

    public static GameObject Canvas()
    {
        return StandInEngine.Prefab("Canvas", go =>
        {
            // The canvas is centred on the screen and sized to it, using the screen size at the
            // moment the prefab is built: at 1920 by 1080 it sits at (960, 540, 0) with a size of
            // 1920 by 1080.
            go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }, typeof(RectTransform), typeof(Canvas));
    }

    public static GameObject Camera()
    {
        // The MainCamera tag lets Unity's Camera.main find this camera.
        return StandInEngine.Prefab("Main Camera", go => go.tag = "MainCamera", typeof(Camera));
    }

    public static GameObject PopupManager()
    {
        return StandInEngine.Prefab("PopupManager", go =>
        {
            // The PopupManager component comes from the types passed to Prefab. The array lists
            // the message popups, the pause menu, the group popups, and the login, login-failed
            // and name-entry popups, and Concat then appends the reward popups.
            Inspector.Set(go.GetComponent<PopupManager>(), "m_popups", new Popup[]
            {
                MessagePopup<GenericErrorPopup>(PopupType.GenericError, "m_errorMessage", "OnDismissed"),
                MessagePopup<GenericInfoPopup>(PopupType.GenericInfo, "m_message", "OnDismissed"),
                BattlePrefabs.PauseMenu(),
                GroupPrefabs.CreateOrJoinGroup(),
                GroupPrefabs.CreateGroup(),
                GroupPrefabs.CreateSuccess(),
                GroupPrefabs.GroupAuthenticate(),
                GroupPrefabs.JoinGroup(),
                GroupPrefabs.JoinSuccess(),
                GroupPrefabs.ConfirmMemberAction(),
                GroupPrefabs.Challenge(),
                ChoicePopup<LoginPopup>(PopupType.Login, popup =>
                {
                    // Each login button passes its AuthenticationMethod, cast to int, to the same
                    // OnMethodSelected handler.
                    Inspector.Button(popup.transform, "GameCenter", popup, "OnMethodSelected", (int)OnlineSystem.AuthenticationMethod.GameCenter);
                    Inspector.Button(popup.transform, "Facebook", popup, "OnMethodSelected", (int)OnlineSystem.AuthenticationMethod.Facebook);
                    Inspector.Button(popup.transform, "Anonymous", popup, "OnMethodSelected", (int)OnlineSystem.AuthenticationMethod.Anonymous);
                }),
                ChoicePopup<LoginFailedPopup>(PopupType.LoginFailed, popup =>
                {
                    // The strings retry and anonymous are the arguments OnSelected receives.
                    Inspector.Button(popup.transform, "Retry", popup, "OnSelected", "retry");
                    Inspector.Button(popup.transform, "Anonymous", popup, "OnSelected", "anonymous");
                }),
                ChoicePopup<EnterNamePopup>(PopupType.EnterName, popup =>
                {
                    Inspector.Set(popup, "m_inputField", Inspector.Child<TMP_InputField>(popup.transform, "Name"));
                    Inspector.Button(popup.transform, "OK", popup, "OnNameEntryComplete");
                }),
            }.Concat(RewardPrefabs.Popups()).ToArray());
        }, typeof(RectTransform), typeof(PopupManager));
    }

    /// <summary>A screen: its script on a full-screen UI object that slides in and out.</summary>
    public static GameObject ScreenPrefab<T>(string name, System.Action<T> setUp = null) where T : UIScreen
    {
        // setUp may be null. When it is given, it runs after the script is added and before the
        // transitions.
        return StandInEngine.Prefab(name, go =>
        {
            T screen = go.AddComponent<T>();
            if (setUp != null)
            {
                setUp(screen);
            }
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
    }

    /// <summary>A popup with a title, a message and one button that dismisses it.</summary>
    private static T MessagePopup<T>(PopupType type, string messageField, string dismissMethod) where T : Popup
    {
        // The error and info popups differ only in messageField: m_errorMessage and m_message both
        // point at the child named Message, and both popups also set m_title.
        GameObject prefab = StandInEngine.Prefab(typeof(T).Name, go =>
        {
            T popup = go.AddComponent<T>();
            popup.Type = type;
            Inspector.Set(popup, "m_title", Inspector.Child<TextMeshProUGUI>(go.transform, "Title"));
            Inspector.Set(popup, messageField, Inspector.Child<TextMeshProUGUI>(go.transform, "Message"));
            Inspector.Button(go.transform, "OK", popup, dismissMethod);
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
        // The component, not the object, is returned, so it fits the PopupManager's Popup array.
        return prefab.GetComponent<T>();
    }

    /// <summary>A popup whose buttons (and fields) setUp adds.</summary>
    public static T ChoicePopup<T>(PopupType type, System.Action<T> setUp) where T : Popup
    {
        // This has the same shape as MessagePopup, except that setUp wires everything apart from
        // the type and the transitions; Type is set first so setUp can read it.
        GameObject prefab = StandInEngine.Prefab(typeof(T).Name, go =>
        {
            T popup = go.AddComponent<T>();
            popup.Type = type;
            setUp(popup);
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
        return prefab.GetComponent<T>();
    }
}
