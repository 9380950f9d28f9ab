/*
 * Builds the battle's prefabs in code and registers the outro, countdown and matchmaking screens
 * under resource paths. GameplayState assembles one Gameplay object whose parts share references:
 * the same Track, BattleBar and BeastHandler are handed to the damage resolver, the pause manager,
 * the HUD sequencer and the state itself. Per-side parts (lanes, meters, combo bars, beat
 * spawners) are made in pairs by Sides, which places each side in its half of the screen before
 * building it. Player, note, effect, beast, ability and tutorial prefabs are made by helper
 * factories. Each factory call makes a new prefab, so shared templates such as ComboText exist
 * once per caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The battle's prefabs: the Gameplay state with its HUD, the players' lanes and notes, the beasts in the
/// champions' bundles, the battle and outro screens, the tutorials and the pause menu.
/// </summary>
public static class BattlePrefabs
{
    /// <summary>
    /// The centre of each screen half as a local x offset, for side 0 (left) and side 1 (right):
    /// width/4 - width/2 = -width/4 and +width/4. With a 1080-pixel width that is -270 and 270.
    /// Being a static readonly initialiser, Screen.width is read once, when the class is first
    /// used, and not again after a resize.
    /// </summary>
    private static readonly float[] s_halves = { Screen.width * 0.25f - Screen.width / 2f, Screen.width * 0.25f };

    /// <summary>
    /// Each entry is built immediately and stored under its path. The outro screens get a
    /// one-second initial delay and a one-second result delay.
    /// </summary>
    public static void RegisterResources()
    {
        Resources.Register("Screens/Battle", Battle());
        Resources.Register("Screens/KOOutro", Prefabs.ScreenPrefab<KOOutro>("KOOutro"));
        Resources.Register("Screens/WinOutro", Prefabs.ScreenPrefab<WinOutro>("WinOutro", screen =>
        {
            Inspector.Set(screen, "m_youWinObjects", Inspector.Child(screen.transform, "YouWin"));
            Inspector.Set(screen, "m_initialDelay", 1f);
            Inspector.Set(screen, "m_victoryDelay", 1f);
        }));
        Resources.Register("Screens/LoseOutro", Prefabs.ScreenPrefab<LoseOutro>("LoseOutro", screen =>
        {
            Inspector.Set(screen, "m_youLoseObjects", Inspector.Child(screen.transform, "YouLose"));
            Inspector.Set(screen, "m_initialDelay", 1f);
            Inspector.Set(screen, "m_loseDelay", 1f);
        }));
        Resources.Register("Screens/DrawOutro", Prefabs.ScreenPrefab<DrawOutro>("DrawOutro", screen =>
        {
            Inspector.Set(screen, "m_drawObjects", Inspector.Child(screen.transform, "Draw"));
            Inspector.Set(screen, "m_initialDelay", 1f);
            Inspector.Set(screen, "m_endDelay", 1f);
        }));
        Resources.Register("Screens/FindingOpponent", Prefabs.ScreenPrefab<FindingOpponent>("FindingOpponent", screen =>
        {
            // The matchmaking timer runs between a 3-second minimum and a 10-second maximum, and
            // it has a single timer text.
            Inspector.Set(screen, "m_maxTime", 10);
            Inspector.Set(screen, "m_minTime", 3);
            Inspector.Set(screen, "m_timerTexts", new[] { Inspector.Child<TextMeshProUGUI>(screen.transform, "Timer") });
            Inspector.Button(screen.transform, "Cancel", screen, "OnCancelPressed");
        }));
        // SinglePlayerValues has no setup callback, so it is registered with only its component
        // attached.
        GameObject values = StandInEngine.Prefab("SinglePlayerValues", null, typeof(SinglePlayerValues));
        Resources.Register("Singleplayer/SinglePlayerValues", values);
    }

    /// <summary>
    /// Returns the GameplayState component rather than its GameObject. The screen the state opens
    /// on is LoadingScreen.
    /// </summary>
    public static UIState GameplayState()
    {
        GameObject prefab = StandInEngine.Prefab("Gameplay", go =>
        {
            GameplayState state = go.AddComponent<GameplayState>();
            state.FirstScreen = "LoadingScreen";
            Transform t = go.transform;

            Track track = Inspector.Child<Track>(t, "Track");
            // The track's audio source is added to the track's own object, not to a child.
            Inspector.Set(track, "m_audioSource", track.gameObject.AddComponent<AudioSource>());
            BattleBar bar = BattleBar(t);
            BeastHandler beasts = Inspector.Child<BeastHandler>(t, "Beasts");
            Inspector.Set(beasts, "m_beastRoots", new[] { Inspector.Child(beasts.transform, "Beast0").transform, Inspector.Child(beasts.transform, "Beast1").transform });
            // Four attack damage levels rise in steps of 0.02, from 0.02 to 0.08.
            Inspector.Set(beasts, "m_attackDamageLevels", new[] { 0.02f, 0.04f, 0.06f, 0.08f });
            DamageResolver resolver = Inspector.Child<DamageResolver>(t, "DamageResolver");
            Inspector.Set(resolver, "DamageResolutionTimer", 1f);
            // The resolver and the pause manager get the same BeastHandler, BattleBar and Track
            // instances that the state stores below, so all of them act on one set of objects.
            resolver.BeastHandler = beasts;
            resolver.Bar = bar;
            PauseManager pause = Inspector.Child<PauseManager>(t, "PauseManager");
            pause.Track = track;
            pause.BeastHandler = beasts;
            Inspector.Button(t, "Pause", pause, "ChangePauseStatus");
            GameplaySFX(t);
            // The gameplay background is shown by one message and hidden by another, through the
            // hideMessages list of FrontEndPrefabs.Chrome.
            FrontEndPrefabs.Chrome(t, "GameplayBackground", Message.ShowGameplayBackground, Message.HideGameplayBackground);

            GameplayUI ui = Inspector.Child<GameplayUI>(t, "GameplayUI");
            GameObject hud = Inspector.Child(ui.transform, "HUD");
            Inspector.Set(ui, "m_root", hud);
            // Both arrays are indexed by side, 0 then 1, the same order as the per-side arrays set
            // below.
            ui.AbilityText = new[] { AbilityText(hud.transform, "AbilityText0"), AbilityText(hud.transform, "AbilityText1") };
            ui.AbilityTextSecondary = new[] { AbilityText(hud.transform, "AbilityTextSecondary0"), AbilityText(hud.transform, "AbilityTextSecondary1") };
            UIAnimationSequencer(hud.transform, bar);

            Inspector.Set(state, "m_track", track);
            Inspector.Set(state, "m_damageResolver", resolver);
            Inspector.Set(state, "m_beastHandler", beasts);
            Inspector.Set(state, "m_battleBar", bar);
            Inspector.Set(state, "m_gameplayUI", ui);
            // Each per-side array comes from Sides, so index 0 is always the left half and index 1
            // the right. Meters, combo bars, indicators and spawners are parented under the HUD,
            // and player and arena slots under the state root.
            Inspector.Set(state, "m_playerSlots", Sides(t, "Player", (side, i) => side.transform));
            Inspector.Set(state, "m_arenaSlots", Sides(t, "Arena", (side, i) => side.transform));
            Inspector.Set(state, "m_meters", Sides(hud.transform, "Meter", (side, i) => Meter(side)));
            Inspector.Set(state, "m_comboBars", Sides(hud.transform, "ComboBar", (side, i) => ComboBar(side)));
            Inspector.Set(state, "m_comboIndicators", Sides(hud.transform, "ComboIndicator", (side, i) => ComboIndicator(side)));
            // Each beat spawner is given the shared battle bar, and it reads its side's position
            // to pick a direction.
            Inspector.Set(state, "m_beatSpawners", Sides(hud.transform, "BeatSpawner", (side, i) => BeatSpawner(side, bar)));
            // Three separate lane prefabs are built, one per player kind, each with its own notes
            // and tap button.
            Inspector.Set(state, "m_touchPlayerPrefab", Player<TouchPlayer>());
            Inspector.Set(state, "m_aiPlayerPrefab", Player<DummyPlayer>());
            Inspector.Set(state, "m_remotePlayerPrefab", Player<RemoteNetworkPlayer>());
        }, typeof(RectTransform));
        return prefab.GetComponent<GameplayState>();
    }

    /// <summary>One object per side (0 left, 1 right), each turned into what the state holds for it.</summary>
    private static T[] Sides<T>(Transform parent, string name, Func<GameObject, int, T> make)
    {
        T[] sides = new T[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject side = Inspector.Child(parent, name + i);
            side.transform.localPosition = new Vector3(s_halves[i], 0f, 0f);
            sides[i] = make(side, i);
        }
        return sides;
    }

    private static BattleBar BattleBar(Transform parent)
    {
        BattleBar bar = Inspector.Child<BattleBar>(parent, "BattleBar");
        // The battle bar sits 700 units above its parent's origin, centred horizontally.
        bar.transform.localPosition = new Vector3(0f, 700f, 0f);
        Inspector.Set(bar, "m_centreObject", Inspector.Child(bar.transform, "Centre"));
        // The bar images run left then right, matching side 0 and side 1.
        Inspector.Set(bar, "m_barImages", new[] { Inspector.Child<Image>(bar.transform, "Left"), Inspector.Child<Image>(bar.transform, "Right") });
        Inspector.Set(bar, "m_introObject", Inspector.Child(bar.transform, "Intro"));
        return bar;
    }

    private static void GameplaySFX(Transform parent)
    {
        GameplaySFX sfx = Inspector.Child<GameplaySFX>(parent, "GameplaySFX");
        // Substring(2) drops the two-character "m_" prefix, so the field m_KO gets a clip named
        // "KO". Each clip is 8000 mono samples at 8000 Hz, which is one second long.
        foreach (string clip in new[] { "m_KO", "m_youWin", "m_youLose", "m_draw" })
        {
            Inspector.Set(sfx, clip, AudioClip.Create(clip.Substring(2), 8000, 1, 8000, false));
        }
        foreach (string source in new[] { "m_winCrowdLoop", "m_loseCrowdLoop", "m_drawCrowdLoop", "m_bulletTimeLoop", "m_spotEffects" })
        {
            // The child is named after the field without its prefix, for example m_winCrowdLoop
            // becomes WinCrowdLoop.
            AudioSource audio = Inspector.Child<AudioSource>(sfx.transform, source.Substring(2));
            audio.clip = AudioClip.Create(source.Substring(2), 8000, 1, 8000, false);
            // Only the sources whose field name ends in "Loop" loop. m_spotEffects is the single
            // source that doesn't.
            audio.loop = source.EndsWith("Loop");
            Inspector.Set(sfx, source, audio);
        }
    }

    private static AbilityText AbilityText(Transform parent, string name)
    {
        AbilityText text = Inspector.Child<AbilityText>(parent, name);
        // Label and shadow are kept as a pair of text components on one AbilityText.
        Inspector.Set(text, "m_textComponents", new[] { Inspector.Child<TextMeshProUGUI>(text.transform, "Label"), Inspector.Child<TextMeshProUGUI>(text.transform, "Shadow") });
        return text;
    }

    private static void UIAnimationSequencer(Transform parent, BattleBar bar)
    {
        UIAnimationSequencer sequencer = Inspector.Child<UIAnimationSequencer>(parent, "UIAnimationSequencer");
        // There are two light beams, one per side. Beam i holds the clips Intro i, Shoot i and
        // Destruct i, at 0.5, 0.2 and 0.5 seconds.
        Animation[] beams = new Animation[2];
        for (int i = 0; i < 2; i++)
        {
            beams[i] = Inspector.Child<Animation>(sequencer.transform, "LightBeam" + i);
            beams[i].clips = new[] { Clip("Intro" + i, 0.5f), Clip("Shoot" + i, 0.2f), Clip("Destruct" + i, 0.5f) };
        }
        Inspector.Set(sequencer, "m_lightBeamAnims", beams);
        Inspector.Set(sequencer, "m_battleBar", bar);
        Inspector.Set(sequencer, "m_barGlow", Inspector.Child(sequencer.transform, "BarGlow"));
        Inspector.Set(sequencer, "m_barSpeed", 1f);
        Inspector.Set(sequencer, "m_miscEffects", new GameObject[0]);
        // These name lists must match the clip names given to the beams above: the entry at index
        // i names beam i's clip. Renaming one side without the other leaves the sequencer asking
        // for clips the beams don't have.
        Inspector.Set(sequencer, "m_introAnimNames", new[] { "Intro0", "Intro1" });
        Inspector.Set(sequencer, "m_shootAnimNames", new[] { "Shoot0", "Shoot1" });
        Inspector.Set(sequencer, "m_destructAnimNames", new[] { "Destruct0", "Destruct1" });
    }

    /// <summary>
    /// Creates an empty clip that has only a name and a length.
    /// </summary>
    private static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    private static AbilityMeter Meter(GameObject side)
    {
        AbilityMeter meter = side.AddComponent<AbilityMeter>();
        // There are five lights, each with a Charged child. m_lights and m_chargedLights are
        // index-aligned, so light i's charged state is charged[i].
        GameObject[] lights = new GameObject[5];
        GameObject[] charged = new GameObject[5];
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i] = Inspector.Child(side.transform, "Light" + i);
            charged[i] = Inspector.Child(lights[i].transform, "Charged");
        }
        Inspector.Set(meter, "m_lights", lights);
        Inspector.Set(meter, "m_chargedLights", charged);
        return meter;
    }

    private static ComboBar ComboBar(GameObject side)
    {
        // The Slider is added before ComboBar, so it is already on the object when ComboBar is
        // attached.
        side.AddComponent<Slider>();
        ComboBar bar = side.AddComponent<ComboBar>();
        // There are four sections, Section0 to Section3.
        Inspector.Set(bar, "m_sections", new[] { Inspector.Child(side.transform, "Section0"), Inspector.Child(side.transform, "Section1"), Inspector.Child(side.transform, "Section2"), Inspector.Child(side.transform, "Section3") });
        return bar;
    }

    private static ComboIndicator ComboIndicator(GameObject side)
    {
        ComboIndicator indicator = side.AddComponent<ComboIndicator>();
        Inspector.Child<TextMeshProUGUI>(side.transform, "Combo");
        // Each indicator gets its own ComboText prefab, because every call builds a new one.
        Inspector.Set(indicator, "m_textPrefab", ComboText());
        Inspector.Set(indicator, "m_fadeTime", 2f);
        return indicator;
    }

    private static GameObject ComboText()
    {
        return StandInEngine.Prefab("ComboText", go =>
        {
            ComboFloatingText floating = go.AddComponent<ComboFloatingText>();
            Inspector.Set(floating, "m_numbers", new[] { Inspector.Child<TextMeshProUGUI>(go.transform, "Number") });
            Inspector.Set(floating, "m_others", new[] { Inspector.Child<TextMeshProUGUI>(go.transform, "X") });
            // Floating combo text rises at 100 units per second, fades at an alpha speed of 2, and
            // lives for 0.5 seconds.
            floating.Velocity = new Vector3(0f, 100f, 0f);
            floating.AlphaFadeSpeed = 2f;
            floating.LifeTime = 0.5f;
        }, typeof(RectTransform));
    }

    private static BeatSpawner BeatSpawner(GameObject side, BattleBar bar)
    {
        BeatSpawner spawner = side.AddComponent<BeatSpawner>();
        // Three beat prefabs, Beat0 to Beat2, are built per spawner. Each has a solid part with
        // range 0.2 and an energy part with range 0.8.
        GameObject[] beats = new GameObject[3];
        for (int i = 0; i < beats.Length; i++)
        {
            beats[i] = StandInEngine.Prefab("Beat" + i, go =>
            {
                Beat beat = go.AddComponent<Beat>();
                Inspector.Set(beat, "m_solid", Inspector.Child(go.transform, "Solid", typeof(Image)));
                Inspector.Set(beat, "m_energy", Inspector.Child(go.transform, "Energy", typeof(Image)));
                Inspector.Set(beat, "m_solidRange", 0.2f);
                Inspector.Set(beat, "m_energyRange", 0.8f);
            }, typeof(RectTransform));
        }
        Inspector.Set(spawner, "m_bar", bar);
        Inspector.Set(spawner, "m_beatPrefabs", beats);
        // The direction comes from the side's x, which Sides set before this call. The left side
        // (negative x, for example -270) gets +1200 and moves right; the right side gets -1200 and
        // moves left. Both spawners therefore move toward the centre.
        Inspector.Set(spawner, "m_speed", side.transform.localPosition.x < 0f ? 1200f : -1200f);
        return spawner;
    }

    /// <summary>A player's lane: where its notes fall, the area its touches count in, its tap buttons and ability button.</summary>
    private static GameObject Player<T>() where T : PlayerBase
    {
        return StandInEngine.Prefab(typeof(T).Name, go =>
        {
            T player = go.AddComponent<T>();
            player.TapController = go.AddComponent<TapController>();
            RectTransform noteArea = Inspector.Child<RectTransform>(go.transform, "NoteArea");
            // The note area is a fixed 300 by 1200 strip. The touch area covers half the screen
            // width and the full height, the same width as the half that Sides gives each side.
            noteArea.sizeDelta = new Vector2(300f, 1200f);
            RectTransform touchArea = Inspector.Child<RectTransform>(go.transform, "TouchArea");
            touchArea.sizeDelta = new Vector2(Screen.width / 2f, Screen.height);
            Inspector.Set(player, "m_noteArea", noteArea);
            Inspector.Set(player, "m_touchArea", touchArea);
            // Notes take 2 seconds to cross the note area.
            Inspector.Set(player, "m_noteAreaTimeSpan", 2f);
            // FlickNote appears twice, so indices 2 and 3 are separate flick prefabs. This order
            // fixes which note prefab each index selects.
            Inspector.Set(player, "m_notePrefabs", new[] { Note<TapNote>("TapNote"), HoldNote(), FlickNote(), FlickNote(), WobbleNote(), CoinNote() });
            // These three arrays are index-aligned by hit grade and all begin at 0. Grade 2, for
            // example, deals 0.015 damage, scores 100 points and pays 2 gold per coin.
            Inspector.Set(player, "m_damagePerHit", new[] { 0f, 0.01f, 0.015f, 0.02f });
            Inspector.Set(player, "m_pointsPerHit", new[] { 0, 50, 100, 150 });
            Inspector.Set(player, "m_goldPerCoin", new[] { 0, 1, 2, 3 });
            // Star thresholds rise from 0.4 to 0.6 to 0.8.
            Inspector.Set(player, "m_starScores", new[] { 0.4f, 0.6f, 0.8f });
            Inspector.Button(go.transform, "Ability", player, "TriggerAbility");

            RectTransform[] positions = new RectTransform[3];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = Inspector.Child<RectTransform>(go.transform, "ButtonPosition" + i);
                // Places the three tap buttons at y = 400*(i-1): -400, 0 and 400, centred on the
                // lane.
                positions[i].localPosition = new Vector3(0f, 400f * (i - 1), 0f);
            }
            Inspector.Set(player.TapController, "m_tapButtonPrefab", TapButton());
            Inspector.Set(player.TapController, "m_buttonPositions", positions);
        }, typeof(RectTransform));
    }

    /// <summary>
    /// Public so that other prefab builders can also make plain notes. Every note's graphic is a
    /// child with an Image, and its double-note spacing is 60.
    /// </summary>
    public static GameObject Note<T>(string name) where T : NoteBase
    {
        return StandInEngine.Prefab(name, go =>
        {
            T note = go.AddComponent<T>();
            note.GraphicObject = Inspector.Child(go.transform, "Graphic", typeof(Image));
            note.DoubleNoteSpacing = 60f;
        }, typeof(RectTransform));
    }

    private static GameObject HoldNote()
    {
        return StandInEngine.Prefab("HoldNote", go =>
        {
            HoldNote note = go.AddComponent<HoldNote>();
            // The hold note's graphic object is its HoldNoteGfx child, so GraphicObject points to
            // the same object the Gfx fields hang from.
            HoldNoteGfx gfx = Inspector.Child<HoldNoteGfx>(go.transform, "Graphic");
            gfx.m_startObject = Inspector.Child<RectTransform>(gfx.transform, "Start");
            gfx.m_endObject = Inspector.Child<RectTransform>(gfx.transform, "End");
            gfx.m_fillObject = Inspector.Child<RectTransform>(gfx.transform, "Fill");
            gfx.m_particleEffects = new[] { Inspector.Child<ParticleSystem>(gfx.transform, "Sparks") };
            note.GraphicObject = gfx.gameObject;
            note.DoubleNoteSpacing = 60f;
        }, typeof(RectTransform));
    }

    private static GameObject FlickNote()
    {
        return StandInEngine.Prefab("FlickNote", go =>
        {
            FlickNote note = go.AddComponent<FlickNote>();
            FlickNoteGfx gfx = Inspector.Child<FlickNoteGfx>(go.transform, "Graphic");
            // The four direction images are in the order left, right, up, down.
            gfx.m_images = new[] { Inspector.Child(gfx.transform, "Left"), Inspector.Child(gfx.transform, "Right"), Inspector.Child(gfx.transform, "Up"), Inspector.Child(gfx.transform, "Down") };
            note.GraphicObject = gfx.gameObject;
            note.DoubleNoteSpacing = 60f;
        }, typeof(RectTransform));
    }

    private static GameObject WobbleNote()
    {
        return StandInEngine.Prefab("WobbleNote", go =>
        {
            WobbleNote note = go.AddComponent<WobbleNote>();
            WobbleNoteGfx gfx = Inspector.Child<WobbleNoteGfx>(go.transform, "Graphic");
            gfx.m_startObject = Inspector.Child<RectTransform>(gfx.transform, "Start");
            gfx.m_endObject = Inspector.Child<RectTransform>(gfx.transform, "End");
            gfx.m_lineRenderer = Inspector.Child<LineRenderer>(gfx.transform, "Line");
            note.GraphicObject = gfx.gameObject;
            note.DoubleNoteSpacing = 60f;
            // The wobble's line has 16 vertices, with frequency 1 and amplitude 30.
            Inspector.Set(note, "m_debugTextStart", Inspector.Child<Text>(go.transform, "StartTime"));
            Inspector.Set(note, "m_debugTextEnd", Inspector.Child<Text>(go.transform, "EndTime"));
            Inspector.Set(note, "m_numLineVerts", 16);
            Inspector.Set(note, "m_frequency", 1f);
            Inspector.Set(note, "m_amplitude", 30f);
        }, typeof(RectTransform));
    }

    private static GameObject CoinNote()
    {
        // Starts from the plain note builder and then adds the coin-only fields to the
        // GoldCoinNote component on the returned prefab.
        GameObject prefab = Note<GoldCoinNote>("GoldCoinNote");
        GoldCoinNote coin = prefab.GetComponent<GoldCoinNote>();
        // Four collection effects, CoinEffect0 to CoinEffect3, each a separate pooled effect
        // prefab. The coin sound is 4000 samples at 8000 Hz, half a second.
        GameObject[] effects = new GameObject[4];
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i] = Effect("CoinEffect" + i);
        }
        Inspector.Set(coin, "m_collectedEffectPrefabs", effects);
        Inspector.Set(coin, "m_collectionSound", AudioClip.Create("Coin", 4000, 1, 8000, false));
        return prefab;
    }

    /// <summary>A particle effect that returns to the pool when it has played.</summary>
    public static GameObject Effect(string name)
    {
        return StandInEngine.Prefab(name, go =>
        {
            // Destroy-after is set to one second. This prefab is made without a RectTransform.
            Inspector.Set(go.AddComponent<PooledParticleVFX>(), "m_destroyAfter", 1f);
            Inspector.Child<ParticleSystem>(go.transform, "Particles");
        });
    }

    private static GameObject TapButton()
    {
        return StandInEngine.Prefab("TapButton", go =>
        {
            TapButton button = go.AddComponent<TapButton>();
            RectTransform frame = Inspector.Child<RectTransform>(go.transform, "Frame");
            RectTransform area = Inspector.Child<RectTransform>(go.transform, "TapArea");
            area.sizeDelta = new Vector2(200f, 200f);
            Inspector.Set(button, "m_frame", frame);
            Inspector.Set(button, "m_tapArea", area);
            Inspector.Set(button, "m_maxSize", 3f);
            Inspector.Set(button, "m_label", Inspector.Child<TextMeshProUGUI>(go.transform, "Label"));
        }, typeof(RectTransform));
    }

    /// <summary>
    /// A champion's beast: its animator's attacks land (an animation event) partway through; it blinks; its
    /// root is tagged for the abilities that scale it, and its body is a skinned mesh whose mouth follows
    /// the animator.
    /// </summary>
    public static GameObject Beast(string name)
    {
        return StandInEngine.Prefab(name, go =>
        {
            Animator animator = go.AddComponent<Animator>();
            go.AddComponent<BeastAnimationEvents>();
            go.AddComponent<Blink>();
            go.AddComponent<BeastClamp>();
            GameObject root = new GameObject("Root");
            // The tag goes on the Root child, not on the prefab's top object.
            root.tag = "BeastRoot";
            // SetParent with worldPositionStays false keeps the child's local position at zero
            // under its new parent.
            root.transform.SetParent(go.transform, false);
            GameObject body = new GameObject("Body", typeof(SkinnedMeshRenderer));
            body.transform.SetParent(root.transform, false);
            BlendshapeController mouth = body.AddComponent<BlendshapeController>();
            // The curve names and blend-shape indices are parallel arrays: the Mouth curve drives
            // blend shape 1.
            Inspector.Set(mouth, "m_curveNames", new[] { "Mouth" });
            Inspector.Set(mouth, "m_blendShapeIndices", new[] { 1 });
            Inspector.Set(mouth, "m_animator", animator);
            // The loop steps through every BeastAnimation value from Attack1 to FinalBlow
            // inclusive, so it depends on the enum's ordering. Attacks from Attack4 onward get a
            // BigHit reaction and earlier ones get Hit. Each event calls AttackLanded 0.4 seconds
            // into its clip.
            for (BeastAnimation attack = BeastAnimation.Attack1; attack <= BeastAnimation.FinalBlow; attack++)
            {
                string reaction = attack >= BeastAnimation.Attack4 ? "BigHit" : "Hit";
                animator.ClipEvents.Add(new Animator.ClipEvent { Trigger = attack.ToString(), Time = 0.4f, Function = "AttackLanded", Parameter = reaction });
            }
        });
    }

    private static GameObject Battle()
    {
        return Prefabs.ScreenPrefab<Battle>("Battle", battle =>
        {
            GameObject root = Inspector.Child(battle.transform, "Countdown");
            Inspector.Set(battle, "m_rootObject", root);
            Inspector.Set(battle, "m_initialDelay", 0.5f);
            Inspector.Set(battle, "m_timeDelay", 0.5f);
            // The countdown objects run 3, 2, 1, and each array holds three entries.
            Inspector.Set(battle, "m_danceCountDownObjects", new[] { Inspector.Child(root.transform, "3"), Inspector.Child(root.transform, "2"), Inspector.Child(root.transform, "1") });
            Inspector.Set(battle, "m_powerUpCountDownObjects", new[] { Inspector.Child(root.transform, "Power3"), Inspector.Child(root.transform, "Power2"), Inspector.Child(root.transform, "Power1") });
            // One 0.25-second clip (2000 samples at 8000 Hz) is shared by all six countdown sound
            // slots.
            AudioClip beep = AudioClip.Create("Beep", 2000, 1, 8000, false);
            Inspector.Set(battle, "m_danceSFX", new[] { beep, beep, beep });
            Inspector.Set(battle, "m_powerUpSFX", new[] { beep, beep, beep });
        });
    }

    /// <summary>The tutorial manager and its pages, one per Tutorial, each closed by its OK button.</summary>
    public static GameObject TutorialManager()
    {
        return StandInEngine.Prefab("TutorialManager", go =>
        {
            TutorialManager manager = go.AddComponent<TutorialManager>();
            Array tutorials = Enum.GetValues(typeof(Tutorial));
            GameObject[] pages = new GameObject[tutorials.Length];
            foreach (Tutorial tutorial in tutorials)
            {
                // Pages are stored at index (int)tutorial. This works only if the enum's values
                // run 0 to Length-1 with no gaps; a larger value throws IndexOutOfRangeException,
                // and a gap leaves a null page.
                pages[(int)tutorial] = StandInEngine.Prefab("Tutorial" + tutorial, page =>
                {
                    TutorialPopup popup = page.AddComponent<TutorialPopup>();
                    Inspector.Button(page.transform, "OK", popup, "UserDismissedButtonHandler");
                    // Every page eases in and out over 0.25 seconds.
                    Inspector.Transition(page, Transition.Type.EaseIn, 0.25f);
                    Inspector.Transition(page, Transition.Type.EaseOut, 0.25f);
                }, typeof(RectTransform));
            }
            Inspector.Set(manager, "m_tutorialPrefabs", pages);
            // These five tutorials are listed as disallowed online.
            Inspector.Set(manager, "m_disallowedInOnline", new[] { Tutorial.ScreenSpace, Tutorial.ActionZone, Tutorial.HitTheBeat, Tutorial.Damage, Tutorial.TheFightPhase });
        }, typeof(RectTransform));
    }

    public static Popup PauseMenu()
    {
        GameObject prefab = StandInEngine.Prefab("PauseMenuPopup", go =>
        {
            PauseMenuPopup popup = go.AddComponent<PauseMenuPopup>();
            popup.Type = PopupType.PauseMenu;
            Inspector.Button(go.transform, "Quit", popup, "OnQuit");
            // Only the retry button's GameObject is stored on the popup. Resume is wired to
            // OnCancel.
            Inspector.Set(popup, "m_retryButton", Inspector.Button(go.transform, "Retry", popup, "OnRetry").gameObject);
            Inspector.Button(go.transform, "Resume", popup, "OnCancel");
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform));
        // Returns the Popup component found on the prefab.
        return prefab.GetComponent<Popup>();
    }

    /// <summary>
    /// A champion's special ability: the type and numbers its catalogue entry gives, with blank art: five
    /// effect levels, a force field for the hit zone, its note, silent sounds.
    /// </summary>
    public static GameObject Ability(System.Text.Json.JsonElement data)
    {
        // The type is looked up by its full name in the assembly that defines Ability. If the name
        // matches nothing there, GetType returns null and type.Name throws NullReferenceException.
        Type type = typeof(Ability).Assembly.GetType(data.GetProperty("Type").GetString());
        return StandInEngine.Prefab(type.Name, go =>
        {
            Ability ability = (Ability)go.AddComponent(type);
            AbilityVFXContainer vfx = Inspector.Child<AbilityVFXContainer>(go.transform, "VFX");
            // Effects, SFX, HitAnimations and TimeToImpact are index-aligned by effect level.
            // Levels 0 to 2 use Hit, levels 3 and 4 use BigHit, and every level hits after 0.3
            // seconds.
            vfx.Effects = new GameObject[5];
            vfx.SFX = new AudioClip[5];
            for (int i = 0; i < vfx.Effects.Length; i++)
            {
                vfx.Effects[i] = Effect("AbilityEffect" + i);
                vfx.Effects[i].AddComponent<AbilityVFX>();
                vfx.SFX[i] = AudioClip.Create("AbilitySFX" + i, 4000, 1, 8000, false);
            }
            vfx.HitAnimations = new[] { BeastAnimation.Hit, BeastAnimation.Hit, BeastAnimation.Hit, BeastAnimation.BigHit, BeastAnimation.BigHit };
            vfx.TimeToImpact = new[] { 0.3f, 0.3f, 0.3f, 0.3f, 0.3f };
            Inspector.Set(ability, "VFXContainer", vfx);
            Inspector.Set(ability, "m_hitZoneEffects", new[] { StandInEngine.Prefab("ForceField", field =>
                Inspector.Set(field.AddComponent<ForceField>(), "m_shield", Inspector.Child(field.transform, "Shield").transform)) });
            ability.NotePrefab = Note<TapNoteAbilityActive>("AbilityNote");
            Inspector.Set(ability, "m_particleDestroyWait", 0.2f);
            // Walks from the concrete type up through its base types to MonoBehaviour.
            // DeclaredOnly visits each class's own fields exactly once, including private ones
            // that GetFields would not return from base classes. Every AudioClip, AudioClip array
            // and AudioSource field is filled, whatever its name.
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType == typeof(AudioClip))
                    {
                        field.SetValue(ability, AudioClip.Create(field.Name, 4000, 1, 8000, false));
                    }
                    else if (field.FieldType == typeof(AudioClip[]))
                    {
                        field.SetValue(ability, new[] { AudioClip.Create(field.Name, 4000, 1, 8000, false) });
                    }
                    else if (field.FieldType == typeof(AudioSource))
                    {
                        // Each AudioSource field gets its own child, named after the field,
                        // holding a one-second clip.
                        AudioSource source = Inspector.Child<AudioSource>(go.transform, field.Name);
                        source.clip = AudioClip.Create(field.Name, 8000, 1, 8000, false);
                        field.SetValue(ability, source);
                    }
                }
            }
            // These type checks are tested in order, and only the first match adds its prefab.
            if (ability is AbilityNuke)
            {
                Inspector.Set(ability, "m_nukePrefab", Nuke());
            }
            else if (ability is AbilityPerfectCombo)
            {
                Inspector.Set(ability, "m_comboPrefab", ComboText());
            }
            else if (ability is AbilityBullseye)
            {
                // Bullseye gets four note prefabs, Bullseye0 to Bullseye3.
                Inspector.Set(ability, "m_notePrefabs", new[] { Note<TapNoteAbilityActive>("Bullseye0"), Note<TapNoteAbilityActive>("Bullseye1"), Note<TapNoteAbilityActive>("Bullseye2"), Note<TapNoteAbilityActive>("Bullseye3") });
            }
            // Runs last, so any field the catalogue supplies takes its value from the JSON rather
            // than from the defaults set above.
            Inspector.FromJson(ability, data.GetProperty("Fields"));
        });
    }

    private static GameObject Nuke()
    {
        return StandInEngine.Prefab("Nuke", go =>
        {
            Nuke nuke = go.AddComponent<Nuke>();
            ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 200f);
            Inspector.Set(nuke, "m_glowImage", Inspector.Child<Image>(go.transform, "Glow"));
            Inspector.Set(nuke, "m_explosionPrefab", Effect("Explosion"));
            Inspector.Set(nuke, "m_fizzlePrefab", Effect("Fizzle"));
            Inspector.Set(nuke, "m_tapTexts", new[] { Inspector.Child<TextMeshProUGUI>(go.transform, "Tap") });
            Inspector.Set(nuke, "m_normalTextRoot", Inspector.Child(go.transform, "Normal"));
            Inspector.Set(nuke, "m_panicTextRoot", Inspector.Child(go.transform, "Panic"));
            // The text shows at 0.5 and panic starts at 0.75, so the normal text comes before the
            // panic text. The pulse runs at speed 5 with a scale of 0.2.
            Inspector.Set(nuke, "m_showTextPoint", 0.5f);
            Inspector.Set(nuke, "m_panicPoint", 0.75f);
            Inspector.Set(nuke, "m_pulseSpeed", 5f);
            Inspector.Set(nuke, "m_pulseScale", 0.2f);
        }, typeof(RectTransform));
    }
}
