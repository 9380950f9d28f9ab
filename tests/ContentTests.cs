/*
 * Checks the content layer end to end inside a running Play session. It covers catalogue items
 * looked up by AssetID and loaded from their bundles, a failed bundle load, progression surviving
 * a restart, localised strings and downloaded string tables, the name filter, the credits screen,
 * audio latency calibration by device string, AssetID serialisation and the unlock table. Most
 * tests first advance one frame so the systems have started, then drive the static managers
 * directly. The Load helper turns each item's callback-based loading into a blocking wait, so
 * later assertions can read the loaded assets.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The catalogue's items loading from their bundles, progression, text, names, credits, latency, unlocks.</summary>
public class ContentTests
{
    /// <summary>
    /// Looks the item up in the catalogue and casts it to T. Asking for an id with the wrong T
    /// throws an invalid cast rather than returning null.
    /// </summary>
    private static T Item<T>(string id) where T : UnlockableItem
    {
        return (T)ContentManager.Instance.GetItem(new AssetID(id));
    }

    /// <summary>
    /// Starts the item's asynchronous load and steps the game until its callback fires. The id is
    /// passed as the description used if the wait gives up. Only completion is awaited, so an item
    /// whose bundle is missing still returns here.
    /// </summary>
    private static void Load(Play play, UnlockableItem item)
    {
        bool done = false;
        item.Load(loaded => done = true);
        play.Until(() => done, item.ItemID + " to load");
    }

    [Fact]
    public void EachContentTypeLoadsItsAssetsFromItsBundle()
    {
        using (Play play = new Play())
        {
            // One frame lets the content manager start before any items are requested.
            play.Frames(1);
            TrackContent track = Item<TrackContent>("neonpulse");
            Load(play, track);
            Assert.Equal("Neon Pulse", track.Name);
            Assert.Equal(new List<string> { "The Voltage" }, track.Artist);
            Assert.NotNull(track.Picture);
            // Audio is loaded by a separate coroutine, not by the item's Load callback, so it is
            // waited for on its own. The length check allows for two decimal places.
            play.Game.StartCoroutine(track.LoadAudio());
            play.Until(() => track.Audio != null, "the track's audio");
            Assert.Equal(60f, track.Audio.length, 2);

            ChampionContent champion = Item<ChampionContent>("blaze");
            Load(play, champion);
            Assert.NotNull(champion.ChampionPrefab);
            Assert.NotNull(champion.KOSFX);
            Assert.Equal(2, champion.AttackSFX.Length);
            Assert.DoesNotContain(null, champion.GetHitSFX);

            CharacterContent character = Item<CharacterContent>("rex");
            Load(play, character);
            Assert.NotNull(character.CroppedSVGImage);
            Assert.NotNull(character.FullSVGImage);

            ArenaContent arena = Item<ArenaContent>("dojo");
            Load(play, arena);
            Assert.NotNull(arena.LeftArena);
            Assert.NotNull(arena.RightArena);
        }
    }

    [Fact]
    public void AMissingBundleStillCompletesTheLoadWithNothingLoaded()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            // These items are built on a bare GameObject instead of being taken from the
            // catalogue, so their ids point at bundles that do not exist.
            GameObject go = new GameObject("Missing");
            ArenaContent arena = go.AddComponent<ArenaContent>();
            arena.ItemID = new AssetID("nosucharena");
            CharacterContent character = go.AddComponent<CharacterContent>();
            character.ItemID = new AssetID("nosuchcharacter");

            Load(play, arena);
            Load(play, character);

            Assert.Null(arena.LeftArena);
            Assert.Null(character.FullSVGImage);
            // The expected log line is the streaming-assets path joined with the item id.
            Assert.True(play.LogHas("Bundle load for " + Application.streamingAssetsPath + "/nosucharena failed"));
        }
    }

    [Fact]
    public void ProgressionIsSavedAndLoadedBackThroughPlayerPrefs()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            // The first load sees the default progression: 250 gold, mika selected and only
            // neonpulse among the tracks.
            PlayerProgression.Load();
            Assert.Equal(250, PlayerProgression.Gold);
            Assert.Equal(new AssetID("mika"), PlayerProgression.SelectedCharacter);
            Assert.Equal(new List<AssetID> { new AssetID("neonpulse") }, PlayerProgression.GetUnlockedItems(ContentManager.Type.Track));

            PlayerProgression.Gold = 400;
            PlayerProgression.UnlockItem(new AssetID("rex"));
            PlayerProgression.SelectedCharacter = new AssetID("rex");
            PlayerProgression.SetUnlockCount(new AssetID("blaze"), 3);
            // The values are changed, then this message is sent. The values read back after the
            // restart below show that they were stored.
            MessageSystem.Send(Message.SaveDataChanged);

            play.Restart();
            play.Frames(1);
            PlayerProgression.Load();
            Assert.Equal(400, PlayerProgression.Gold);
            Assert.Equal(new AssetID("rex"), PlayerProgression.SelectedCharacter);
            Assert.True(PlayerProgression.IsItemUnlocked(new AssetID("rex")));
            // Unlocking rex marks it as recently unlocked, while mika, a default, is not marked.
            Assert.True(PlayerProgression.IsItemRecentlyUnlocked(new AssetID("rex")));
            Assert.False(PlayerProgression.IsItemRecentlyUnlocked(new AssetID("mika")));
            Assert.Equal(3, PlayerProgression.GetUnlockCount(new AssetID("blaze")));
            // The character list keeps the default first and the new unlock after it.
            Assert.Equal(new List<AssetID> { new AssetID("mika"), new AssetID("rex") }, PlayerProgression.GetUnlockedItems(ContentManager.Type.Character));
        }
    }

    [Fact]
    public void StringsAreLocalisedByKeyAndTagAndFallBackToEnglish()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            Assert.Equal("PERFECT COMBO", Localisation.LocString("PERFECT_COMBO"));
            // Text in double brackets is a key that is replaced in place, so the surrounding
            // characters are kept.
            Assert.Equal("Level: EASY!", Localisation.LocString("Level: [[EASY_DIFFICULTY]]!"));

            // The system language is set to one that, as the checks below show, has no table.
            // Lookups then fall back to English and the current code stays "en". The finally block
            // restores English so later tests are unaffected.
            Application.systemLanguage = SystemLanguage.French;
            Localisation.Reset();
            try
            {
                Assert.Equal("HARD", Localisation.LocString("[[HARD_DIFFICULTY]]"));
                Assert.Equal("en", Localisation.currentCode);
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
                Localisation.Reset();
            }
        }
    }

    [Fact]
    public void ADownloadedStringsTableIsReadAndAnEmptyOneStillGivesTheLoadingText()
    {
        using (Play play = new Play())
        {
            string downloaded = Path.Combine(Application.persistentDataPath, "Strings");
            // The downloaded table is tab-separated, with a header row naming the language codes.
            // Its value replaces the built-in text for PERFECT_COMBO.
            File.WriteAllText(downloaded, "ID\ten\nPERFECT_COMBO\tFLAWLESS\n");
            Localisation.Reset();
            try
            {
                play.Restart();
                play.Frames(1);
                Assert.Equal("FLAWLESS", Localisation.LocString("PERFECT_COMBO"));

                // A fresh launch, with no string tables yet, on an empty download.
                File.WriteAllText(downloaded, "");
                // Clearing the flag and the table makes the restart behave as a first launch. The
                // loading text must still come back from the hard-coded key even though the
                // download is empty.
                Localisation.initialised = false;
                Localisation.strings.Clear();
                play.Restart();
                play.Frames(1);
                Assert.Equal("LOADING", Localisation.LocString(Localisation.hardCoded_Loading_Key));
            }
            finally
            {
                Localisation.Reset();
            }
        }
    }

    [Fact]
    public void ProfanisaurusPassesACleanNameAndFailsAListedWordInsideALongerOne()
    {
        using (Play play = new Play())
        {
            Assert.True(Profanisaurus.CheckName("Player One"));
            // The listed word sits inside a longer name, so a passing result here would mean only
            // whole words were being matched.
            Assert.False(Profanisaurus.CheckName("MrHECKler"));
        }
    }

    [Fact]
    public void CreditsListIsBuiltFromItsDataForEachCategory()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            play.State.RequestScreenChange("Credits");
            play.Frames(1);
            // The default credits category lists two entries from its data. The track entry's
            // title is wrapped in quotes, and its details span two lines.
            CreditsEntry[] entries = play.Screen.GetComponentsInChildren<CreditsEntry>();
            Assert.Equal(2, entries.Length);
            Assert.Equal("\"Neon Pulse\"", entries[0].Title.text);
            Assert.Equal("Written and performed by The Voltage\nLicensed for this game", entries[0].Details.text);
            Assert.Equal("Iron Rhythm", entries[1].Title.text);

            // Pressing the category button rebuilds the list in place with that category's
            // entries.
            play.Press("Game");
            play.Frames(1);
            entries = play.Screen.GetComponentsInChildren<CreditsEntry>();
            Assert.Equal(new[] { "Design", "Engineering" }, System.Array.ConvertAll(entries, e => e.Title.text));
        }
    }

    [Fact]
    public void AudioLatencyCalibratesForAnExactDeviceAPartialMatchAndAnUnknownDevice()
    {
        // The device string is saved before Play starts and restored in the outer finally, so it
        // is put back even if disposing the session throws.
        string device = SystemInfo.operatingSystem;
        try
        {
            using (Play play = new Play())
            {
                float fallback = AudioLatency.DefaultCalibration;
                // A string the test expects to match no entry gives the default offset.
                SystemInfo.operatingSystem = "Android OS 9 / API-28 (ZZZ9.000000.001/1)";
                play.Restart();
                Assert.Equal(fallback, AudioLatency.CalibrationOffset);

                // This string differs from the exact entry below only after the last slash. The
                // test expects a partial match giving -0.11, while the full string gives -0.12.
                SystemInfo.operatingSystem = "Android OS 8.1.0 / API-27 (OPM1.171019.011/9999999)";
                play.Restart();
                Assert.Equal(-0.11f, AudioLatency.CalibrationOffset, 4);

                SystemInfo.operatingSystem = "Android OS 8.1.0 / API-27 (OPM1.171019.011/4448085)";
                play.Restart();
                Assert.Equal(-0.12f, AudioLatency.CalibrationOffset, 4);
            }
        }
        finally
        {
            SystemInfo.operatingSystem = device;
        }
    }

    [Fact]
    public void AssetIDRoundTripsThroughItsSerialisedForm()
    {
        using (Play play = new Play())
        {
            AssetID medium = new AssetID("neonpulse", AssetID.Version.b);
            // Version b serialises as the id followed by the suffix _2.
            Assert.Equal("neonpulse_2", medium.Serialise());

            AssetID read = new AssetID();
            read.Deserialise(medium.Serialise());
            Assert.Equal(medium, read);

            // A string without a variant is refused with a logged failure, and the AssetID keeps
            // its previous value.
            read.Deserialise("no-variant");
            Assert.Equal(medium, read);
            Assert.True(play.LogHas("Failed to deserialise an AssetID"));
        }
    }

    [Fact]
    public void UnlocksGiveATracksItemsForItsStarsAndTheFirstEntryNamesAnAssetsRequirement()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            Unlocks unlocks = ContentManager.Instance.GetComponent<Unlocks>();
            AssetID easy = new AssetID("neonpulse", AssetID.Version.a);
            // For neonpulse on easy, one star gives nothing, two stars give its version b, and
            // three stars give three items.
            Assert.Empty(unlocks.GetUnlocksForTrack(easy, 1));
            Assert.Equal(new List<AssetID> { new AssetID("neonpulse", AssetID.Version.b) }, unlocks.GetUnlocksForTrack(easy, 2));
            Assert.Equal(3, unlocks.GetUnlocksForTrack(easy, 3).Count);

            AssetID track = null;
            int stars = 0;
            // The entries are replaced so that rex is unlocked by two tracks. The lookup returns
            // the first entry, easy with 3 stars, even though the second entry needs only 1.
            unlocks.Entries = new[]
            {
                new UnlockEntry { Track = easy, UnlockDetails = new[] { new Unlock { NumStars = 3, ID = new AssetID("rex") } } },
                new UnlockEntry { Track = new AssetID("ironrhythm", AssetID.Version.a), UnlockDetails = new[] { new Unlock { NumStars = 1, ID = new AssetID("rex") } } },
            };
            Assert.True(unlocks.GetUnlockRequirements(new AssetID("rex"), ref track, ref stars));
            Assert.Equal(easy, track);
            Assert.Equal(3, stars);
        }
    }
}
