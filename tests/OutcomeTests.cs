/*
 * Plays local duels and Solo matches through the BattleTests helpers and checks what the battle
 * does with damage, the track's end, pausing and the first-battle tutorials. Damage is set
 * directly on players and the bar position is forced. The tests then wait on animator triggers,
 * MessageSystem messages and screen names to follow the result. BeastAnimator reaches a side's
 * beast through BeastHandler, and its TriggersSet lists the triggers fired.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Damage into attacks on the bar, the match's end, pause and tutorials.</summary>
public class OutcomeTests
{
    /// <summary>
    /// Looks up the BeastHandler in the scene on every call rather than keeping one.
    /// </summary>
    private static Animator BeastAnimator(int player)
    {
        return Object.FindObjectOfType<BeastHandler>().GetBeast(player).GetComponent<Animator>();
    }

    [Fact]
    public void PendingDamageBecomesAnAttackByTheSideWithLessAndTheBarMovesWhenItLands()
    {
        using (Play play = new Play())
        {
            BattleTests.StartMatch(play, GameData.GameMode.LocalDuel);
            BattleBar bar = Object.FindObjectOfType<BattleBar>();
            // Player 0 holds more pending damage (0.05 against 0.02), so player 1, the side with
            // less, is expected to attack.
            BattleTests.Player(0).PendingDamage = 0.05f;
            BattleTests.Player(1).PendingDamage = 0.02f;

            play.Until(() => BeastAnimator(1).TriggersSet.Contains("Attack3"), "player 1's attack");
            // While the attack plays, the bar stays at the centre and player 0's damage waits in
            // AnimDamage.
            Assert.Equal(0.5f, bar.NormalisedPosition);
            Assert.Equal(0.05f, BattleTests.Player(0).AnimDamage);
            play.Until(() => bar.NormalisedPosition < 0.5f, "the attack to land");
            // On landing the bar moves by player 0's 0.05, so 0.5 - 0.05 = 0.45, checked to four
            // decimal places. AnimDamage then returns to zero.
            Assert.Equal(0.45f, bar.NormalisedPosition, 4);
            Assert.Contains("Hit", BeastAnimator(0).TriggersSet);
            Assert.Equal(0f, BattleTests.Player(0).AnimDamage);
        }
    }

    [Fact]
    public void DamagePastTheLosePointSlowsTimeForTheFinalBlowAndKnocksOutTheLoser()
    {
        using (Play play = new Play())
        {
            BattleTests.StartMatch(play, GameData.GameMode.LocalDuel);
            int koWinner = -1;
            bool slowDown = false;
            MessageSystem.Receive(Message.PlayerWonByKO, o => koWinner = (int)o);
            MessageSystem.Receive(Message.TriggerSlowDown, o => slowDown = true);
            // Taking 0.45 from the centre at 0.5 is enough, in this test, to pass player 0's lose
            // point.
            BattleTests.Player(0).PendingDamage = 0.45f;

            play.Until(() => slowDown, "the slow-down");
            // By the time the slow-down message arrives, time is already slowed and the loser is
            // flagged AboutToLose.
            Assert.True(Time.timeScale < 1f);
            Assert.True(BattleTests.Player(0).AboutToLose);
            Assert.Contains("FinalBlow", BeastAnimator(1).TriggersSet);
            play.Until(() => koWinner >= 0, "the KO");
            Assert.Equal(1, koWinner);
            Assert.Contains("KO", BeastAnimator(0).TriggersSet);
            Assert.Same(BattleTests.Player(1), GameData.Instance.WinningPlayer);
            play.Until(() => play.Screen.name == "WinOutro", "the win outro");
            // Time scale is back to normal once the win outro screen shows.
            Assert.Equal(1f, Time.timeScale);
        }
    }

    [Fact]
    public void TheTrackEndingGivesTheWinToTheSideTheBarLeansToOrADrawAtTheCentre()
    {
        using (Play play = new Play())
        {
            Track track = BattleTests.StartMatch(play, GameData.GameMode.LocalDuel, opponentChampion: "blaze");
            BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.Tap).StartTime);
            // The touch on finger 1 and the local lane tap give each side one hit on the same
            // note. Equal nonzero scores with the bar still at centre end in a draw.
            Input.Touch(1, new Vector2(270f, 960f), TouchPhase.Began);
            Input.Touch(1, new Vector2(270f, 960f), TouchPhase.Ended);
            BattleTests.Tap(play, BattleTests.LocalLane);
            play.Until(() => play.Screen.name == "DrawOutro", "the draw outro");
            Assert.True(BattleTests.Player(0).TotalScore > 0 && BattleTests.Player(0).TotalScore == BattleTests.Player(1).TotalScore);
            Assert.Null(GameData.Instance.WinningPlayer);
            play.Until(() => play.Screen.name == "DrawResults", "the draw results");

            play.Game.RequestStateChange("FrontEnd");
            play.Frames(1);
            track = BattleTests.StartMatch(play, GameData.GameMode.LocalDuel, setUp: false);
            int winner = -1;
            MessageSystem.Receive(Message.PlayerWon, o => winner = (int)o);
            BattleTests.UntilTrackTime(play, track, track.Length - 1f);
            // With one second left the bar is forced to 0.6, the side opposite the 0.45 that
            // followed player 1's attack above, and player 0 is expected to win.
            Object.FindObjectOfType<BattleBar>().NormalisedPosition = 0.6f;
            play.Until(() => winner >= 0, "the end of the track");
            Assert.Equal(0, winner);
            play.Until(() => play.Screen.name == "LoseOutro", "the lose outro");
            GameObject youLose = GameObject.Find("YouLose");
            // Its ease-out starts after the initial delay; the objects stay shown while it plays.
            play.Seconds(Inspector.Get<float>(play.Screen, "m_initialDelay") + 0.1f);
            Assert.True(youLose.activeSelf);
            play.Until(() => play.Screen.name == "LoseResults", "the lose outro and results");
        }
    }

    [Fact]
    public void ResettingThePlayersClearsTheirDamageAndAboutToLose()
    {
        using (Play play = new Play())
        {
            BattleTests.StartMatch(play, GameData.GameMode.LocalDuel);
            PlayerBase player = BattleTests.Player(1);
            player.PendingDamage = 0.1f;
            player.AnimDamage = 0.2f;
            player.AboutToLose = true;

            // The reset is handled at once: the values are checked with no frame in between.
            MessageSystem.Send(Message.ResetPlayers);

            Assert.Equal(0f, player.PendingDamage);
            Assert.Equal(0f, player.AnimDamage);
            Assert.False(player.AboutToLose);
        }
    }

    [Fact]
    public void PauseStopsTimeInSoloButNotOnlineAndTheMenuRetriesOrQuits()
    {
        using (Play play = new Play())
        {
            Track track = BattleTests.StartMatch(play, GameData.GameMode.Solo);
            // The extra argument 1 picks a later tap note, so note 0 has been judged once before
            // the pause, as the count of two below relies on.
            BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.Tap, 1).StartTime);

            play.Press("Pause");
            // Two frames let the pause menu open before its state is checked.
            play.Frames(2);
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Object.FindObjectOfType<PauseMenuPopup>());
            play.Press("Retry");
            // Retry restores the time scale at once, before the menu has closed.
            Assert.Equal(1f, Time.timeScale);
            play.Until(() => Object.FindObjectOfType<PauseMenuPopup>() == null, "the menu to close");
            // The match starts again: the first note is judged a second time.
            play.Until(() => play.Log.FindAll(line => line.StartsWith("Player 1 note 0:")).Count == 2, "the first note again");

            // Switching the mode to OnlineDuel mid-match and pausing again takes the online path:
            // time keeps running and the menu offers no Retry.
            GameData.Instance.CurrentMode = GameData.GameMode.OnlineDuel;
            PauseManager.Instance.ChangePauseStatus();
            play.Frames(2);
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Display.FindButton("Retry"));
            play.Press("Quit");
            play.Until(() => play.State.name == "FrontEnd", "the front end");
        }
    }

    [Fact]
    public void TheFirstBattleShowsTheFiveTutorialsBeforeTheCountdownAndTheNextShowsNone()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            PlayerProgression.Load();
            GameData.Instance.CurrentTrack = new AssetID("neonpulse");
            GameData.Instance.Champions[0] = new AssetID("frost");
            GameData.Instance.Champions[1] = new AssetID("blaze");
            GameData.Instance.Arenas[0] = new AssetID("dojo");
            GameData.Instance.Arenas[1] = new AssetID("dojo");
            GameData.Instance.CurrentMode = GameData.GameMode.LocalDuel;
            bool countdownDone = false;
            MessageSystem.Receive(Message.CountdownComplete, o => countdownDone = true);
            play.Game.RequestStateChange("Gameplay");
            List<string> shown = new List<string>();
            // Loops until the countdown finishes, taking each tutorial as it appears. The loop
            // does not fix how many are shown; only the assertion after it does.
            while (!countdownDone)
            {
                play.Until(() => countdownDone || Object.FindObjectOfType<TutorialPopup>() != null, "a tutorial or the countdown");
                if (!countdownDone)
                {
                    shown.Add(Object.FindObjectOfType<TutorialPopup>().name);
                    Assert.Equal(0f, Time.timeScale);
                    // Two seconds with the popup open must not let the countdown finish, because
                    // time is held at zero.
                    play.Seconds(2f);
                    Assert.False(countdownDone);
                    play.Press("OK");
                    // Thirty frames give the closed popup time to go before the next wait, so the
                    // same popup is not counted twice.
                    play.Frames(30);
                }
            }
            // Unity gives instantiated objects a "(Clone)" suffix, which is stripped before
            // comparing against the five expected tutorials in order.
            Assert.Equal(new[] { "TutorialScreenSpace", "TutorialActionZone", "TutorialHitTheBeat", "TutorialDamage", "TutorialTheFightPhase" }, shown.ConvertAll(n => n.Replace("(Clone)", "")));
            Assert.Equal(1f, Time.timeScale);

            // After a restart the tutorials count as seen, so a second battle shows none.
            play.Restart();
            BattleTests.StartMatch(play, GameData.GameMode.LocalDuel);
            Assert.Null(Object.FindObjectOfType<TutorialPopup>());
        }
    }
}
