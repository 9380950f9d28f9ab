/*
 * Plays through the front-end menus with button presses in a Play session. It goes from the login
 * popup to the title, then through mode select, track and difficulty, AI setup and the avatar
 * screen into a match. It also covers the collection's locked, new and in-use states and unlocking
 * with gold. ToTitle, Go and Cell wait on screen names and buttons rather than fixed frames,
 * because screens ease in and out over time. The tests check both what is shown and what ends up
 * in GameData and PlayerProgression.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The front end: title, mode select, track and difficulty, AI setup, the avatar and the collection.</summary>
public class FrontEndTests
{
    /// <summary>
    /// These ids are shared by several tests. Mika and dojo are the defaults the assertions below
    /// expect.
    /// </summary>
    private static readonly AssetID Mika = new AssetID("mika"), Rex = new AssetID("rex"), Frost = new AssetID("frost"), Dojo = new AssetID("dojo");

    /// <summary>Past the login popup (staying anonymous) to the title screen.</summary>
    internal static void ToTitle(Play play)
    {
        play.Until(() => Object.FindObjectOfType<LoginPopup>() != null, "the login popup");
        play.Press("Anonymous");
        // Waits for the title screen and for no popup at all, so a later popup is not mistaken for
        // the title.
        play.Until(() => OnScreen(play, "TitleScreen") && Object.FindObjectOfType<Popup>() == null, "the title screen");
    }

    private static bool OnScreen(Play play, string screen)
    {
        // The state and screen are checked for null first because they can be briefly absent while
        // a change is under way.
        return play.State != null && play.Screen != null && play.Screen.name == screen;
    }

    /// <summary>Presses the button and waits for the screen, closing the tutorial it shows the first time.</summary>
    internal static void Go(Play play, string button, string screen, Tutorial? tutorial = null)
    {
        play.Press(button);
        play.Until(() => OnScreen(play, screen), screen);
        // A tutorial is expected only on the first visit. Passing none means none is waited for,
        // and one that appears anyway is left open.
        if (tutorial != null)
        {
            play.Until(() => Object.FindObjectOfType<TutorialPopup>() != null, "the tutorial");
            // The popup's object name must begin with Tutorial followed by the enum name, which
            // confirms the right tutorial is being closed.
            Assert.StartsWith("Tutorial" + tutorial, Object.FindObjectOfType<TutorialPopup>().name);
            play.Press("OK");
            play.Until(() => Object.FindObjectOfType<TutorialPopup>() == null, "the tutorial to close");
        }
    }

    private static UnlockableItemButton Cell(Play play, AssetID id)
    {
        // Waits until a button named by the id exists, then returns its UnlockableItemButton.
        play.Until(() => Display.FindButton(id.ID) != null, id.ID);
        return Display.FindButton(id.ID).GetComponent<UnlockableItemButton>();
    }

    private static bool Shown(Component under, string name)
    {
        // GetComponentsInChildren returns only active children by default, so this reports whether
        // an object with the name is present and active.
        return under.GetComponentsInChildren<Transform>().Any(t => t.name == name);
    }

    [Fact]
    public void TheTitleLeadsThroughModeSelectAndTheAvatarIntoASoloMatch()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            Assert.True(Shown(play.State, "Logo"));
            Go(play, "Play", "ModeSelect");
            Go(play, "Solo", "Personalise", Tutorial.ProfilePicture);
            // The logo under the state is shown on the title and hidden once the player leaves it.
            Assert.False(Shown(play.State, "Logo"));
            Go(play, "Back", "ModeSelect");
            // The second visit shows no tutorial, which the null check below confirms.
            Go(play, "Solo", "Personalise");
            Cell(play, Mika);
            Assert.Null(Object.FindObjectOfType<TutorialPopup>());
            Assert.Empty(StandInEngine.Exceptions);

            play.Press("Fight");
            play.Until(() => play.State.name == "Gameplay", "the match");
            GameData data = GameData.Instance;
            Assert.Equal(GameData.GameMode.Solo, data.CurrentMode);
            Assert.Equal(new AssetID("neonpulse"), data.CurrentTrack);
            // Slot 1 holds the local player's choices, here the default character.
            Assert.Equal(Mika, data.Characters[1]);
        }
    }

    [Theory]
    [InlineData(GameData.GameMode.Solo, "Personalise")]
    [InlineData(GameData.GameMode.LocalDuel, "TrackDifficultySelect")]
    [InlineData(GameData.GameMode.OnlineDuel, "TrackDifficultySelect")]
    [InlineData(GameData.GameMode.AIBattle, "AIBattleSetup")]
    public void ModeSelectSendsEachModeToItsNextScreen(GameData.GameMode mode, string next)
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            Go(play, "Play", "ModeSelect");
            ((ModeSelect)play.Screen).ModeSelected((int)mode);
            play.Until(() => OnScreen(play, next), next);
            Assert.Equal(mode, GameData.Instance.CurrentMode);
        }
    }

    [Fact]
    public void OnlineAndLocalDuelStayLockedUntilAGameIsPlayedAndOnlineAlsoNeedsASignIn()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            Go(play, "Play", "ModeSelect");
            Assert.Null(Display.FindButton("LocalDuel"));
            Assert.Null(Display.FindButton("OnlineDuel"));
            Assert.True(Shown(play.Screen, "LocalDuelLocked") && Shown(play.Screen, "OnlineDuelLocked"));

            // The mode screen is left and re-entered so it rebuilds with the new flag. Local duel
            // then opens, while online duel still needs a sign-in.
            PlayerProgression.HasPlayedAGame = true;
            Go(play, "Back", "TitleScreen");
            Go(play, "Play", "ModeSelect");
            Assert.NotNull(Display.FindButton("LocalDuel"));
            Assert.Null(Display.FindButton("OnlineDuel"));

            bool signedIn = false;
            // Signs in anonymously directly. A failure ends the test with its error.
            OnlineSystem.Instance.LogIn(response => signedIn = true, (reason, error) => Assert.Fail(error), OnlineSystem.AuthenticationMethod.Anonymous);
            play.Until(() => signedIn, "the sign-in");
            Go(play, "Back", "TitleScreen");
            Go(play, "Play", "ModeSelect");
            Assert.NotNull(Display.FindButton("OnlineDuel"));
            Assert.False(Shown(play.Screen, "OnlineDuelLocked"));
        }
    }

    [Fact]
    public void TrackSelectOffersTheUnlockedTracksAndTheirUnlockedDifficulties()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            PlayerProgression.HasPlayedAGame = true;
            PlayerProgression.UnlockItem(new AssetID("ironrhythm"));
            PlayerProgression.UnlockItem(new AssetID("neonpulse", AssetID.Version.b));
            Go(play, "Play", "ModeSelect");
            Go(play, "LocalDuel", "TrackDifficultySelect");
            Assert.Equal(new AssetID("neonpulse"), GameData.Instance.CurrentTrack);
            // Only difficulties unlocked for the current track get a button: medium for neonpulse,
            // and nothing beyond easy for ironrhythm.
            Assert.NotNull(Display.FindButton("Medium"));
            Assert.Null(Display.FindButton("Hard"));

            play.Press("NextTrack");
            Assert.Equal(new AssetID("ironrhythm"), GameData.Instance.CurrentTrack);
            Assert.Null(Display.FindButton("Medium"));
            play.Press("PrevTrack");
            Go(play, "Medium", "Personalise");
            // PrevTrack returns to neonpulse, and choosing medium stores version b as the track
            // with difficulty.
            Assert.Equal(new AssetID("neonpulse", AssetID.Version.b), GameData.Instance.CurrentTrackWithDifficulty);
        }
    }

    [Fact]
    public void ALocalDuelLetsBothPlayersChooseTheirAvatarBeforeTheMatch()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            PlayerProgression.HasPlayedAGame = true;
            PlayerProgression.UnlockItem(Rex);
            PlayerProgression.UnlockItem(Frost);
            Go(play, "Play", "ModeSelect");
            Go(play, "LocalDuel", "TrackDifficultySelect");
            Go(play, "Easy", "Personalise", Tutorial.ProfilePicture);
            // Player index 1 chooses first. After Fight the screen returns for player 0, then the
            // match begins and the index is back at 1.
            play.Press("Champions");
            play.Press(Cell(play, Frost).name);
            play.Press("Fight");
            play.Until(() => OnScreen(play, "Personalise") && GameData.Instance.ContentSelectorPlayerIndex == 0, "the other player's avatar");
            play.Press(Cell(play, Rex).name);
            play.Press("Fight");
            play.Until(() => play.State.name == "Gameplay" && OnScreen(play, "Battle"), "the battle");
            GameData data = GameData.Instance;
            AssetID firstChampion = PlayerProgression.GetUnlockedItems(ContentManager.Type.Champion)[0];
            // Player 1 keeps the default mika with frost, player 0 has rex with the first unlocked
            // champion, and the arena is dojo.
            Assert.Equal(new[] { Mika, Frost, Rex, firstChampion, Dojo }, new[] { data.Characters[1], data.Champions[1], data.Characters[0], data.Champions[0], data.Arenas[0] });
            Assert.NotNull(Object.FindObjectOfType<BeastHandler>().GetBeast(0));
            Assert.Equal(1, data.ContentSelectorPlayerIndex);
        }
    }

    [Fact]
    public void AIBattleSetupDressesTheAIFromTheUnlockedContentAndGoesOnToTheAvatar()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            Go(play, "Play", "ModeSelect");
            ((ModeSelect)play.Screen).ModeSelected((int)GameData.GameMode.AIBattle);
            play.Until(() => OnScreen(play, "AIBattleSetup"), "AIBattleSetup");
            // The Unlocked choice fills the AI's slot 0 from unlocked content: mika, blaze and
            // dojo.
            Go(play, "Unlocked", "Personalise");
            GameData data = GameData.Instance;
            Assert.Equal(new[] { Mika, new AssetID("blaze"), Dojo }, new[] { data.Characters[0], data.Champions[0], data.Arenas[0] });
            Assert.Equal(new AssetID("neonpulse"), data.CurrentTrack);
        }
    }

    [Fact]
    public void TheAvatarScreenPreviewsALockedCharacterWithoutUsingIt()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            Go(play, "Play", "ModeSelect");
            Go(play, "Solo", "Personalise", Tutorial.ProfilePicture);
            Assert.True(Cell(play, Mika).Unlocked && Cell(play, Mika).InUse);
            Assert.False(Cell(play, Rex).Unlocked);

            // Pressing a locked character selects it for preview only. Fight is removed, the
            // player's slot is Invalid, and the saved choice stays mika.
            play.Press(Rex.ID);
            Assert.True(Cell(play, Rex).Selected);
            Assert.Null(Display.FindButton("Fight"));
            Assert.Equal(AssetID.Invalid, GameData.Instance.Characters[1]);
            Assert.Equal(Mika, PlayerProgression.SelectedCharacter);

            play.Press(Mika.ID);
            Assert.NotNull(Display.FindButton("Fight"));
            Assert.Equal(Mika, GameData.Instance.Characters[1]);
        }
    }

    [Fact]
    public void TheAvatarScreenUsesAnUnlockedCharacterForThePlayerAndSavesIt()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            PlayerProgression.UnlockItem(Rex);
            Go(play, "Play", "ModeSelect");
            Go(play, "Solo", "Personalise", Tutorial.ProfilePicture);
            play.Press(Cell(play, Rex).name);
            Assert.True(Cell(play, Rex).InUse);
            Assert.False(Cell(play, Mika).InUse || Cell(play, Mika).Selected);
            Assert.Equal(Rex, GameData.Instance.Characters[1]);
            // The choice is saved in PlayerPrefs as JSON, with the character in its serialised
            // AssetID form.
            JSONObject saved = new JSONObject(PlayerPrefs.GetString("PlayerProgression"));
            Assert.Equal(Rex.Serialise(), saved.GetField("SelectedCharacter").str);
        }
    }

    [Fact]
    public void TheCollectionListsEachCategoryWithItsStatesAndPressingClearsNew()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            AssetID volt = new AssetID("volt");
            PlayerProgression.UnlockItem(volt);
            Go(play, "Collection", "Collection", Tutorial.Collection);
            foreach (string category in new[] { "Characters", "Champions", "Arenas" })
            {
                play.Press(category);
                // Button names are plural, so trimming the trailing s gives the enum name, for
                // example Characters becomes Character.
                ContentManager.Type type = (ContentManager.Type)System.Enum.Parse(typeof(ContentManager.Type), category.TrimEnd('s'));
                List<AssetID> all = ContentManager.Instance.GetAllIDsForType(type);
                foreach (AssetID id in all)
                {
                    UnlockableItemButton cell = Cell(play, id);
                    Assert.Equal(PlayerProgression.IsItemUnlocked(id), cell.Unlocked);
                    Assert.Equal(id == PlayerProgression.SelectedCharacter || id == PlayerProgression.SelectedChampion || id == PlayerProgression.SelectedArena, cell.InUse);
                    Assert.Equal(id == volt, cell.IsNew);
                }
                // The count check confirms that no cells are shown beyond the category's own ids.
                Assert.Equal(all.Count, Object.FindObjectsOfType<UnlockableItemButton>().Length);
            }

            play.Press("Champions");
            // Pressing a new item clears both its cell's new mark and the recent flag in
            // progression.
            play.Press(volt.ID);
            Assert.False(Cell(play, volt).IsNew);
            Assert.False(PlayerProgression.IsItemRecentlyUnlocked(volt));
        }
    }

    [Fact]
    public void UnlockingWithTooLittleGoldIsRefusedAndWithEnoughTakesTheCost()
    {
        using (Play play = new Play())
        {
            ToTitle(play);
            Go(play, "Collection", "Collection", Tutorial.Collection);
            play.Press(Rex.ID);
            // The two attempts bracket rex's cost: 299 gold is refused and the gold is left
            // unchanged, while 350 unlocks rex and leaves 50, so the cost is 300.
            PlayerProgression.Gold = 299;
            play.Press("Unlock");
            Assert.False(PlayerProgression.IsItemUnlocked(Rex));
            Assert.Equal(299, PlayerProgression.Gold);

            PlayerProgression.Gold = 350;
            play.Press("Unlock");
            Assert.True(PlayerProgression.IsItemUnlocked(Rex) && Cell(play, Rex).Unlocked);
            Assert.Equal(50, PlayerProgression.Gold);
            // Use makes the unlocked character the selected one and marks its cell as in use.
            play.Press("Use");
            Assert.Equal(Rex, PlayerProgression.SelectedCharacter);
            Assert.True(Cell(play, Rex).InUse);
        }
    }
}
