using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene 0 (the initialiser) as the scene would hold it: GameData, the resource loader, the strings
/// table, the audio latency table, the online system (sign-in, Facebook, matchmaking), input, the menu
/// music, and Game with its states and the prefabs that Game.Start instantiates.
/// </summary>
public static class SceneZero
{
    public const string StartingState = "FrontEnd";

    /// <summary>
    /// A fresh engine with scene 0 loaded: what the host does at launch and each test first. An account
    /// (ID and name) is the one the device is signed in to its platforms with, Facebook and Game Center.
    /// </summary>
    public static void Load(string persistentDataPath = null, string[] account = null)
    {
        StandInEngine.Reset();
        if (persistentDataPath != null)
        {
            Application.persistentDataPath = persistentDataPath;
        }
        if (account != null)
        {
            Facebook.Unity.FB.StandInUser(account[0], account[0]);
            Social.StandInLocalUser(account[0], account[1]);
        }
        Prefabs.RegisterResources();
        StandInEngine.RegisterScene(0, Build);
        Build();
    }

    public static void Build()
    {
        // Every object is made inactive and filled in first, as a loaded scene's objects are before
        // their first Awake.
        List<GameObject> roots = new List<GameObject>();

        GameObject gameData = Root("GameData", roots);
        gameData.AddComponent<GameData>().ContentSelectorPlayerIndex = 1;

        GameObject resourceLoader = Root("ResourceLoader", roots);
        resourceLoader.AddComponent<ResourceLoader>();

        GameObject strings = Root("Strings", roots);
        strings.AddComponent<TSVParser>().tsvName = "Strings";
        strings.AddComponent<Localisation>();

        GameObject audioLatency = Root("AudioLatency", roots);
        Inspector.Set(audioLatency.AddComponent<AudioLatency>(), "m_filename", "AudioLatency.tsv");

        GameObject online = Root("OnlineSystem", roots);
        Inspector.Set(online.AddComponent<OnlineSystem>(), "m_facebookHelper", online.AddComponent<FacebookHelper>());
        online.AddComponent<Matchmaking>();
        online.AddComponent<NetworkTimeSync>();
        online.AddComponent<GroupManager>();

        Root("InputHandler", roots).AddComponent<InputHandler>();

        GameObject music = Root("MenuMusic", roots);
        AudioSource musicSource = music.AddComponent<AudioSource>();
        musicSource.clip = AudioClip.Create("MenuMusic", 8000 * 60, 1, 8000, false);
        musicSource.loop = true;
        MenuMusic menuMusic = music.AddComponent<MenuMusic>();
        Inspector.Set(menuMusic, "m_fadeSpeed", 2f);
        Inspector.Set(menuMusic, "m_musicVolume", 0.8f);

        GameObject game = Root("Game", roots);
        Game gameScript = game.AddComponent<Game>();
        Inspector.Set(gameScript, "m_states", new UIState[] { FrontEndPrefabs.State(), BattlePrefabs.GameplayState() });
        Inspector.Set(gameScript, "m_startingState", StartingState);
        Inspector.Set(gameScript, "m_canvasPrefab", Prefabs.Canvas());
        Inspector.Set(gameScript, "m_cameraPrefab", Prefabs.Camera());
        Inspector.Set(gameScript, "m_popupManagerPrefab", Prefabs.PopupManager());
        Inspector.Set(gameScript, "m_tutorialManagerPrefab", BattlePrefabs.TutorialManager());
        Inspector.Set(gameScript, "m_playerProgressionPrefab", Prefabs.PlayerProgression());
        Inspector.Set(gameScript, "m_contentManagerPrefab", Prefabs.ContentManager());

        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    private static GameObject Root(string name, List<GameObject> roots)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }
}
