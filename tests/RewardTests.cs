/*
 * Plays matches through PlayMatch and opens the Summon screen, then reads popups and text labels
 * to check what the player earns and spends. PlayerProgression is reloaded where the saved value
 * matters. Rewards arrive as a queue of popups that CollectUntilFrontEnd takes one at a time until
 * the front end returns, so each test can compare the exact order shown. ActivePopup reads
 * PopupManager's m_activePopup field through Inspector, and Text finds TextMeshPro labels by
 * object name, so both depend on those names.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rewards: the results' awards and popups, online discs, summons and duplicates to gold.</summary>
public class RewardTests
{
    private static readonly AssetID Rex = new AssetID("rex");
    /// <summary>
    /// The track version whose unlock count the first test expects to rise after a win.
    /// </summary>
    private static readonly AssetID NeonpulseMedium = new AssetID("neonpulse", AssetID.Version.b);

    private static Popup ActivePopup()
    {
        return Inspector.Get<Popup>(Object.FindObjectOfType<PopupManager>(), "m_activePopup");
    }

    private static string Text(string name)
    {
        // Array.Find returns null when no label has the name, so a missing label fails with a
        // NullReferenceException rather than a clear assertion.
        return Array.Find(Object.FindObjectsOfType<TextMeshProUGUI>(), t => t.name == name).text;
    }

    /// <summary>A Solo match from the title: the first tap hit perfectly (three stars), then the bar set to end it (0 a win, 1 a loss).</summary>
    internal static void PlayMatch(Play play, float barEnd, Action afterStart = null)
    {
        // Starts from the title so the results lead back to the front end that the collectors wait
        // on.
        FrontEndTests.ToTitle(play);
        Track track = BattleTests.StartMatch(play, GameData.GameMode.Solo);
        if (afterStart != null)
        {
            // Runs after the match starts and before the tap, so mode or progression changes made
            // here apply to this match's rewards.
            afterStart();
        }
        BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.Tap).StartTime);
        BattleTests.Tap(play, BattleTests.LocalLane);
        // Set right after the tap, so that single hit is the only scoring before the match ends.
        Object.FindObjectOfType<BattleBar>().NormalisedPosition = barEnd;
        play.Until(() => play.Screen.name.EndsWith("Results"), "the results");
    }

    /// <summary>Collects each popup as it shows, until the front end is back; the popups in the order shown.</summary>
    internal static List<PopupType> CollectUntilFrontEnd(Play play)
    {
        List<PopupType> shown = new List<PopupType>();
        // Loops on the state rather than a popup count, so it ends however many popups the results
        // queue.
        while (play.State.name != "FrontEnd")
        {
            play.Until(() => ActivePopup() != null, "a popup");
            Popup popup = ActivePopup();
            // Only one popup may exist at a time; two at once fail here.
            Assert.Single(Object.FindObjectsOfType<Popup>());
            shown.Add(popup.Type);
            play.Press("Collect");
            // Unity's overloaded == makes a destroyed popup compare equal to null, which this wait
            // relies on.
            play.Until(() => popup == null, "the popup to go");
        }
        return shown;
    }

    [Fact]
    public void AWonSoloMatchAwardsItsStarsGoldAndUnlocksInPopupsOneAtATimeThenTheFrontEnd()
    {
        using (Play play = new Play())
        {
            PlayMatch(play, 0f);
            Assert.Equal("WinResults", play.Screen.name);
            play.Until(() => ActivePopup() != null, "the gold popup");
            Assert.Equal("3", Text("stars"));
            // One perfect tap in Solo earns 60 normal coins and no bonus.
            Assert.Equal("60", Text("normalCoins"));
            Assert.Equal("0", Text("bonusCoins"));

            Assert.Equal(new[] { PopupType.GoldAwarded, PopupType.CompletionBonus, PopupType.CharacterAwarded, PopupType.DifficultyAwarded, PopupType.DifficultyAwarded }, CollectUntilFrontEnd(play));
            PlayerProgression.Load();
            // Reloading reads the saved values: 250 at start, plus 60 from the match, plus 50,
            // gives 360.
            Assert.Equal(250 + 60 + 50, PlayerProgression.Gold);
            Assert.Equal(1, PlayerProgression.GetUnlockCount(Rex));
            Assert.Equal(1, PlayerProgression.GetUnlockCount(NeonpulseMedium));
            Assert.Equal(1, PlayerProgression.NumberOfWins);
            // No exception may have been logged during the whole flow.
            Assert.Empty(StandInEngine.Exceptions);

            FrontEndTests.ToTitle(play);
            FrontEndTests.Go(play, "Play", "ModeSelect");
            FrontEndTests.Go(play, "LocalDuel", "TrackDifficultySelect");
            // After the win, the test expects NextTrack to move to ironrhythm.
            play.Press("NextTrack");
            Assert.Equal(new AssetID("ironrhythm"), GameData.Instance.CurrentTrack);
        }
    }

    [Theory]
    [InlineData(false, 1, PopupType.DiscDown)]
    [InlineData(true, 3, PopupType.DiscUp)]
    public void ALostOnlineMatchTakesADiscAndAWonOneGivesOne(bool win, int discs, PopupType popupType)
    {
        using (Play play = new Play())
        {
            PlayMatch(play, win ? 0f : 1f, () =>
            {
                GameData.Instance.CurrentMode = GameData.GameMode.OnlineDuel;
                // Both cases start from two discs, so a win should leave 3 and a loss 1.
                PlayerProgression.NumDiscs = 2;
            });
            play.Until(() => ActivePopup() != null, "the disc popup");
            Assert.Equal(popupType, ActivePopup().Type);
            // The popup first shows the old count of 2; after Collect the count animates to the
            // new value.
            Assert.Equal("2", Text("NumDiscs"));
            play.Press("Collect");
            play.Until(() => Text("NumDiscs") == discs.ToString(), "the disc animation");

            CollectUntilFrontEnd(play);
            PlayerProgression.Load();
            Assert.Equal(discs, PlayerProgression.NumDiscs);
        }
    }

    [Fact]
    public void ALossWithNoDiscsShowsOnlyTheGoldAndGivesNoWin()
    {
        using (Play play = new Play())
        {
            // LiveChallenge with no discs: the loss shows only the gold popup and no disc change.
            PlayMatch(play, 1f, () => GameData.Instance.CurrentMode = GameData.GameMode.LiveChallenge);
            Assert.Equal("LoseResults", play.Screen.name);
            Assert.Equal(new[] { PopupType.GoldAwarded }, CollectUntilFrontEnd(play));
            Assert.Equal(0, PlayerProgression.NumDiscs);
            Assert.Equal(0, PlayerProgression.NumberOfWins);
            // 250 at start plus 60 from the match; no completion bonus on a loss.
            Assert.Equal(250 + 60, PlayerProgression.Gold);
        }
    }

    [Fact]
    public void TheCharactersBonusAddsGoldAnItemAlreadyUnlockedIsADuplicateAndTheLevelFollowsTheWins()
    {
        using (Play play = new Play())
        {
            PlayMatch(play, 0f, () =>
            {
                // Rex in slot 1 earns the character bonus, the 6 in bonusCoins. Rex is already
                // unlocked, so its award counts as a duplicate: no CharacterAwarded popup, and an
                // unlock count of 2.
                GameData.Instance.Characters[1] = Rex;
                PlayerProgression.UnlockItem(Rex);
                PlayerProgression.NumberOfWins = 4;
            });
            play.Until(() => ActivePopup() != null, "the gold popup");
            Assert.Equal("6", Text("bonusCoins"));

            Assert.Equal(new[] { PopupType.GoldAwarded, PopupType.CompletionBonus, PopupType.DifficultyAwarded, PopupType.DifficultyAwarded }, CollectUntilFrontEnd(play));
            Assert.Equal(2, PlayerProgression.GetUnlockCount(Rex));
            // 250 + 66 (60 normal and 6 bonus) + 50.
            Assert.Equal(250 + 66 + 50, PlayerProgression.Gold);
            // Four wins set beforehand plus this one make five, which the test expects to give
            // level 2.
            Assert.Equal(2, PlayerProgression.Level);
        }
    }

    private static void OpenSummon(Play play, int gold)
    {
        play.Frames(1);
        // Set before the screen opens, so the screen is first laid out against this amount.
        PlayerProgression.Gold = gold;
        play.State.RequestScreenChange("Summon");
        // Two frames let the screen change take effect before its name is checked.
        play.Frames(2);
        Assert.Equal("Summon", play.Screen.name);
    }

    /// <summary>How many champions of the quality the player has, duplicates included.</summary>
    private static int Owned(UnlockableItem.Quality quality)
    {
        int count = 0;
        // Counts across every champion id of the quality, with duplicates adding their full count.
        foreach (AssetID id in ContentManager.Instance.GetAllIDsForType(ContentManager.Type.Champion))
        {
            if (ContentManager.Instance.GetItemQuality(id) == quality)
            {
                count += PlayerProgression.GetUnlockCount(id);
            }
        }
        return count;
    }

    [Fact]
    public void ARegularSummonTakesItsCostAndGivesAnItemAndTooLittleGoldLocksTheButton()
    {
        using (Play play = new Play())
        {
            OpenSummon(play, 150);
            // 150 gold doesn't reach the Ultra cost, so its button is absent.
            Assert.Null(Display.FindButton("Ultra"));

            play.Press("Regular");
            Assert.Equal(50, PlayerProgression.Gold);
            // The regular summon costs 100 (150 down to 50) and adds a common champion to the one
            // already owned, making 2.
            Assert.Equal(2, Owned(UnlockableItem.Quality.Common));
            play.Until(() => ActivePopup() is ChampionPopup, "the champion popup");
            Assert.Null(Display.FindButton("Regular"));
            // With 50 left, the cost label turns red and the Regular button goes.
            Assert.Equal("<color=red>100", Text("RegularCost"));
            Assert.Equal("50", Text("coins"));
        }
    }

    [Fact]
    public void AnUltraSummonGivesALegendaryAndARegularOneTheQualityOfThePlayersSummonLevel()
    {
        using (Play play = new Play())
        {
            OpenSummon(play, 600);
            // Level is set after the screen opens and still takes effect, so the summon reads it
            // when pressed.
            PlayerProgression.Level = 5;

            play.Press("Ultra");
            play.Press("Regular");

            // 600 covers one Ultra and one Regular exactly, so with the regular cost of 100 seen
            // above, the Ultra costs 500.
            Assert.Equal(0, PlayerProgression.Gold);
            Assert.Equal(1, Owned(UnlockableItem.Quality.Legendary));
            Assert.Equal(1, Owned(UnlockableItem.Quality.Rare));
            // The common count stays at the one already owned, since the regular summon at level 5
            // gave a rare.
            Assert.Equal(1, Owned(UnlockableItem.Quality.Common));
        }
    }

    [Fact]
    public void TheFreeSummonIsOfferedWhenItsTimerHasRunOutAndTheAdIsReadyAndGivesAnItemOnlyWhenTheAdFinished()
    {
        using (Play play = new Play())
        {
            OpenSummon(play, 0);
            Assert.Null(Display.FindButton("FreeRegular"));
            Advertisement.StandInMakeReady(ShowResult.Skipped);
            // A summon made just now keeps the free timer running, so the button stays hidden even
            // with an ad ready.
            PlayerProgression.LastRegularSummon = DateTime.Now;
            play.Seconds(1.1f);
            Assert.Null(Display.FindButton("FreeRegular"));
            // A second after the timer is reset, its label reads "03: 59:", spacing as displayed.
            Assert.StartsWith("03: 59:", Text("Timer"));

            // DateTime.MinValue puts the last summon far enough back that the timer has run out.
            PlayerProgression.LastRegularSummon = DateTime.MinValue;
            play.Seconds(1.1f);
            play.Press("FreeRegular");
            play.Frames(3);
            // A skipped ad gives nothing: the common count stays at the one already owned, and the
            // timer is not restarted.
            Assert.Equal(1, Owned(UnlockableItem.Quality.Common));
            Assert.Equal(DateTime.MinValue, PlayerProgression.LastRegularSummon);

            Advertisement.StandInMakeReady(ShowResult.Finished);
            play.Seconds(1.1f);
            play.Press("FreeRegular");
            play.Until(() => ActivePopup() is ChampionPopup, "the champion popup");
            Assert.Equal(2, Owned(UnlockableItem.Quality.Common));
            Assert.Equal(0, PlayerProgression.Gold);
            // A finished ad gives the item, costs no gold and restarts the timer, which hides the
            // button again.
            Assert.NotEqual(DateTime.MinValue, PlayerProgression.LastRegularSummon);
            Assert.Null(Display.FindButton("FreeRegular"));
        }
    }

    [Fact]
    public void DuplicatesConvertToGoldByQualityAndTheirCountsGoBackToOne()
    {
        using (Play play = new Play())
        {
            OpenSummon(play, 0);
            AssetID blaze = new AssetID("blaze");
            AssetID frost = new AssetID("frost");
            PlayerProgression.SetUnlockCount(blaze, 3);
            // Blaze held three times and frost twice make two blaze duplicates and one frost
            // duplicate.
            PlayerProgression.SetUnlockCount(frost, 2);

            play.Press("ConvertDupes");
            play.Until(() => ActivePopup() is ConvertDupesPopup, "the duplicates popup");
            Assert.Equal("80", Text("totalValue"));
            play.Press("Confirm");
            // Two blaze duplicates at 10 each plus one frost duplicate at 60 give 80; the expected
            // sum encodes this split by quality.
            Assert.Equal(2 * 10 + 60, PlayerProgression.Gold);
            Assert.Equal(1, PlayerProgression.GetUnlockCount(blaze));
            Assert.Equal(1, PlayerProgression.GetUnlockCount(frost));
            play.Until(() => ActivePopup() == null, "the popup to go");
            // The coins label and the CoinFinished object show the coin counter has finished
            // animating.
            Assert.Equal("80", Text("coins"));
            Assert.True(GameObject.Find("CoinFinished") != null);
            PlayerProgression.Load();
            // The reloaded saved gold matches the 80 shown.
            Assert.Equal(80, PlayerProgression.Gold);

            play.Press("ConvertDupes");
            play.Frames(2);
            // With no duplicates left, pressing the button again opens no popup.
            Assert.Null(ActivePopup());
        }
    }
}
