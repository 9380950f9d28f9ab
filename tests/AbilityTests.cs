/*
 * Drives one champion ability per fact through a full AI battle. A PlayerTrackRecord is placed in
 * GameData.Instance.RecordedPlayerData, the match is started with the champion on player 0, and
 * the record is then filled with one tap for each note whose chosen quality is not a miss. Each
 * fact waits on the ability's private m_active flag, then watches scene objects (ForceField, Nuke,
 * BattleBar, AbilityVFX, the beast's components) or the log for the effect. Most facts end by
 * sending ResetPlayers and checking that the ability stops with an empty meter. The Bullseye fact
 * instead gives the AI an empty record and drives the local player with synthetic touches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each champion's ability in the battle as the Gameplay state builds it: the AI (player 0) replays a run
/// of chosen qualities, its hits light the meter, it triggers the ability when the meter is full, and
/// the hits on the ability's notes make its effect.
/// </summary>
public class AbilityTests
{
    /// <summary>
    /// Returns once the ability is active, so callers start from a running ability. The quality
    /// callback is called once per note, in track.Notes order, which lets a caller count the calls
    /// to pick which note misses or breaks a combo; a Miss adds no input at all.
    /// </summary>
    private static Ability StartWithAbility(Play play, string champion, Func<Note, GameData.HitQuality> quality)
    {
        play.Frames(1);
        PlayerTrackRecord run = new PlayerTrackRecord();
        // The record is installed before StartMatch and filled afterwards, because the note
        // indices and times are read from the Track that StartMatch returns.
        GameData.Instance.RecordedPlayerData = run;
        Track track = BattleTests.StartMatch(play, GameData.GameMode.AIBattle, champion);
        // Each input is as late as its quality's window allows, as a recording of it would be; a miss is no input.
        float[] lateness = { 0f, 0.15f, 0.09f, 0f };
        foreach (Note note in track.Notes)
        {
            GameData.HitQuality hit = quality(note);
            if (hit != GameData.HitQuality.Miss)
            {
                // Every recorded input is a Tap, even for holds or flicks. It starts at the note's
                // start plus the lateness and ends at the note's own end time.
                run.Add((int)note.NoteIndex, PlayerTrackRecord.PlayerInput.Type.Tap, hit, note.StartTime + lateness[(int)hit], note.EndTime);
            }
        }
        // Player 0 is the opponent slot, which StartMatch gave the champion to.
        Ability ability = BattleTests.Player(0).MyAbility;
        play.Until(() => IsActive(ability), "the ability to start");
        return ability;
    }

    private static bool IsActive(Ability ability)
    {
        // Reads the private field by name, so renaming m_active in Ability breaks every fact here.
        return Inspector.Get<bool>(ability, "m_active");
    }

    /// <summary>After its effect, a reset of the players ends the ability and empties the meter.</summary>
    private static void AssertEndsOnReset(Ability ability)
    {
        MessageSystem.Send(Message.ResetPlayers);
        Assert.False(IsActive(ability));
        Assert.Equal(0, ability.Meter.NumLitLights());
    }

    /// <summary>
    /// Passed as the quality callback when every note should be a perfect hit.
    /// </summary>
    private static GameData.HitQuality Perfect(Note note)
    {
        return GameData.HitQuality.Perfect;
    }

    private static GameObject Beast(int player)
    {
        // Takes the first BeastHandler in the scene; index 0 is the AI's beast, which carries the
        // ability in these facts.
        return UnityEngine.Object.FindObjectOfType<BeastHandler>().GetBeast(player);
    }

    [Fact]
    public void ArmourBuildsAForceFieldThatTakesPushesTowardItsPlayer()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "blaze", Perfect);
            play.Until(() => UnityEngine.Object.FindObjectOfType<ForceField>() != null && UnityEngine.Object.FindObjectOfType<ForceField>().Strength > 0f, "the force field");
            // Damage headed to the armoured player comes back smaller than it went in.
            Assert.True(ability.ModulatePendingDamage(0.01f) < 0.01f);
            BattleBar bar = UnityEngine.Object.FindObjectOfType<BattleBar>();
            float position = bar.NormalisedPosition;
            // Lowering the position is a push toward player 0; the force field takes it, so the
            // value reads as before to four decimal places.
            bar.NormalisedPosition -= 0.01f;
            Assert.Equal(position, bar.NormalisedPosition, 4);
            AssertEndsOnReset(ability);
        }
    }

    [Fact]
    public void BullseyeRepeatsEachHitAsExtraBeatsWithTheStrongestAttack()
    {
        using (Play play = new Play())
        {
            // The first tap note was used to light the one light, so the hit here is on the second
            // tap note (skip 1).
            Track track = StartBullseyeOnOneLight(play);
            Ability ability = BattleTests.Player(1).MyAbility;
            Assert.True(IsActive(ability));
            int beats = 0;
            // Counts only increases in player 0's pending damage, one per beat landed on the AI.
            BattleTests.Player(0).OnPendingDamageChanged += delta => beats += delta > 0f ? 1 : 0;
            BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.Tap, 1).StartTime);
            BattleTests.Tap(play, BattleTests.LocalLane);
            // Half a second lets the extra beats land after the hit.
            play.Seconds(0.5f);
            // The perfect hit and its three extra beats.
            Assert.Equal(4, beats);
            // Attack5 is the trigger this fact expects on player 1's beast for the override
            // attack.
            play.Until(() => Beast(1).GetComponent<Animator>().TriggersSet.Contains("Attack5"), "the override attack");
            AssertEndsOnReset(ability);
        }
        using (Play play = new Play())
        {
            // The one lit light goes on a miss; a later hit is beyond the lit lights and repeats nothing.
            Track track = StartBullseyeOnOneLight(play);
            int beats = 0;
            BattleTests.Player(0).OnPendingDamageChanged += delta => beats += delta > 0f ? 1 : 0;
            // Skip 2 is the third tap note; the second passed untouched, which is the miss that
            // put out the lit light.
            BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.Tap, 2).StartTime);
            BattleTests.Tap(play, BattleTests.LocalLane);
            play.Seconds(0.5f);
            Assert.Equal(1, beats);

            // That hit lit the meter again: the ability starts afresh on it.
            play.Press("Ability");
            BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.FlickVert).StartTime);
            BattleTests.Flick(BattleTests.LocalLane, new Vector2(0f, 120f));
            play.Seconds(0.5f);
            // One beat from the earlier hit plus the flick's four (the hit and its three extra
            // beats) gives 5.
            Assert.Equal(5, beats);
        }
    }

    /// <summary>The AI replays a run of no hits; the local player lights one light and starts the ability with its button.</summary>
    private static Track StartBullseyeOnOneLight(Play play)
    {
        play.Frames(1);
        // An empty record leaves the AI with no inputs, so only the local player lights anything.
        GameData.Instance.RecordedPlayerData = new PlayerTrackRecord();
        // Frost goes to the local slot 1; the opponent's champion keeps its default.
        Track track = BattleTests.StartMatch(play, GameData.GameMode.AIBattle, localChampion: "frost");
        BattleTests.UntilTrackTime(play, track, BattleTests.FirstNote(track, Note.Type.Tap).StartTime);
        BattleTests.Tap(play, BattleTests.LocalLane);
        // The ability is started on the single light at once, before any later note.
        play.Press("Ability");
        return track;
    }

    [Fact]
    public void ChargedDirectDamageHitsOnceEveryLitLightIsChargedAndAMissCancelsIt()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "volt", Perfect);
            // The charged hit is seen only through this log line, after which the ability is no
            // longer active.
            play.Until(() => play.LogHas("Ability meter succeeded"), "the charged hit");
            Assert.False(IsActive(ability));
        }
        using (Play play = new Play())
        {
            int hits = 0;
            // The counter runs once per note, so notes one to six are perfect, and from the
            // seventh on (7 > 6) there is no input at all.
            Ability ability = StartWithAbility(play, "volt", note => ++hits > 6 ? GameData.HitQuality.Miss : GameData.HitQuality.Perfect);
            play.Until(() => play.LogHas("Charged direct damage ability failed!"), "the miss to cancel it");
            // The cancelling miss leaves no lit light.
            Assert.Equal(0, ability.Meter.NumLitLights());
        }
    }

    [Fact]
    public void IncrementalDirectDamageFiresAColouredEffectAtTheOpponentOnEachHit()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "tide", Perfect);
            int steps = 0;
            // Counts position changes within 0.0001 of 0.03, the push each effect makes; other
            // changes are not counted.
            UnityEngine.Object.FindObjectOfType<BattleBar>().OnPositionChanged += delta => steps += Mathf.Abs(delta - 0.03f) < 0.0001f ? 1 : 0;
            List<GameData.HitQuality> hits = BattleTests.Hits(0);
            // Hits(0) collects the AI's graded hits from here on; two of them should give two
            // steps.
            play.Until(() => hits.Count == 2, "two hits");
            // Gives the effects time to travel and move the bar.
            play.Seconds(0.4f);
            // Each perfect hit on a perfect light fires an effect that pushes the bar 0.03 toward the opponent.
            Assert.Equal(2, steps);
            // Color == compares each channel exactly here, so the particle colour must match these
            // values with no rounding.
            Assert.True(Array.Exists(UnityEngine.Object.FindObjectsOfType<AbilityVFX>(), v => v.GetComponentInChildren<ParticleSystem>().main.startColor.color == new Color(0.1f, 0.4f, 1f, 1f)));
            AssertEndsOnReset(ability);
        }
    }

    [Fact]
    public void InvisibleFadesItsBeastAndShrinksDamageToIt()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "shade", Perfect);
            // The controller may not exist yet, so the wait checks for it before reading
            // InvisibleAmount.
            play.Until(() => Beast(0).GetComponent<InvisibleController>() != null && Beast(0).GetComponent<InvisibleController>().InvisibleAmount > 0.1f, "the beast to fade");
            // Damage to the faded beast's player comes back smaller.
            Assert.True(ability.ModulatePendingDamage(0.02f) < 0.02f);
            AssertEndsOnReset(ability);
        }
    }

    [Fact]
    public void NukeIsDefusedByTheTargetsTapsOrExplodesOnItsSide()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "bomber", Perfect);
            play.Until(() => UnityEngine.Object.FindObjectOfType<Nuke>() != null, "the nuke");
            Nuke nuke = UnityEngine.Object.FindObjectOfType<Nuke>();
            // The taps start only after the nuke has passed 0.55 of its flight time.
            play.Until(() => nuke.NormalisedTime > 0.55f, "the nuke to cross over");
            // Each Tap runs two frames. The loop ends when the nuke is disabled or needs no more
            // taps, and it keeps going while neither happens.
            while (nuke.isActiveAndEnabled && nuke.TapsToDisarm > 0)
            {
                // The nuke's world position is used as a touch position through the implicit
                // Vector3-to-Vector2 conversion, which drops z.
                BattleTests.Tap(play, nuke.transform.position);
            }
            play.Frames(2);
            Assert.False(nuke.isActiveAndEnabled);
            // A defused nuke leaves a Fizzle instance in the scene.
            Assert.NotNull(GameObject.Find("Fizzle(Clone)"));

        }
        using (Play play = new Play())
        {
            StartWithAbility(play, "bomber", Perfect);
            play.Until(() => UnityEngine.Object.FindObjectOfType<Nuke>() != null, "the nuke");
            Nuke nuke = UnityEngine.Object.FindObjectOfType<Nuke>();
            // Left untouched, the nuke flies until it is disabled, and an Explosion instance
            // appears.
            play.Until(() => !nuke.isActiveAndEnabled, "the nuke to land");
            Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        }
        using (Play play = new Play())
        {
            // A retry while the nuke charges starts its damage afresh; one while it flies takes it away.
            Ability ability = StartWithAbility(play, "bomber", Perfect);
            void Retry()
            {
                play.Press("Pause");
                play.Frames(2);
                play.Press("Retry");
            }
            // The first retry comes while the nuke is still charging, once any light is charged.
            play.Until(() => ability.Meter.NumChargedLights() > 0, "a charged light");
            Retry();
            play.Until(() => UnityEngine.Object.FindObjectOfType<Nuke>() != null, "the next nuke");
            // Five perfect lights at 0.05 each, none from before the retry.
            Assert.Equal(0.25f, UnityEngine.Object.FindObjectOfType<Nuke>().Damage, 4);
            Retry();
            // The second retry comes while the nuke is in the air.
            play.Until(() => UnityEngine.Object.FindObjectOfType<Nuke>() == null, "the retry");
            // No damage from the removed nuke is left to deal.
            Assert.Equal(0f, ability.GetRemainingDamage());
        }
    }

    [Fact]
    public void PerfectComboRaisesTheDamageMultiplierUntilAHitIsNotPerfectAndClearsItsTextOnAWin()
    {
        using (Play play = new Play())
        {
            int hits = 0;
            // The calls count notes, so the eighth note is Good and every other one Perfect; the
            // combo grows until that hit.
            Ability ability = StartWithAbility(play, "ace", note => ++hits == 8 ? GameData.HitQuality.Good : GameData.HitQuality.Perfect);
            AbilityText text = UnityEngine.Object.FindObjectOfType<GameplayUI>().AbilityText[0];
            play.Until(() => ability.DamageMultiplier > 1f, "the combo");
            // Reads the first text component of player 0's ability text through its private array.
            Assert.Equal("PERFECT COMBO", Inspector.Get<TMPro.TextMeshProUGUI[]>(text, "m_textComponents")[0].text);
            play.Until(() => !IsActive(ability), "the good hit to break it");
            // The Good hit ends the ability and puts the multiplier back to 1.
            Assert.Equal(1f, ability.DamageMultiplier);

            // A win for player 1 clears the text at once, with no frames run.
            MessageSystem.Send(Message.PlayerWon, 1);
            Assert.Equal("", Inspector.Get<TMPro.TextMeshProUGUI[]>(text, "m_textComponents")[0].text);
        }
    }

    [Fact]
    public void PerfectDamageAddsToTheDamageMultiplierWithEachHit()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "edge", Perfect);
            // Waits for the multiplier to pass 1.1 before reading the secondary text, which by
            // then should show the bonus.
            play.Until(() => ability.DamageMultiplier > 1.1f, "the multiplier to rise");
            AbilityText text = UnityEngine.Object.FindObjectOfType<GameplayUI>().AbilityTextSecondary[0];
            Assert.StartsWith("DAMAGE +", Inspector.Get<TMPro.TextMeshProUGUI[]>(text, "m_textComponents")[0].text);
            AssertEndsOnReset(ability);
        }
    }

    [Fact]
    public void PowerConverterStoresTheDamageItPaysForAndGrowsItsBeast()
    {
        using (Play play = new Play())
        {
            Ability ability = StartWithAbility(play, "titan", Perfect);
            // Child 0 of the AI's beast is the transform whose scale shows the growth.
            Transform root = Beast(0).transform.GetChild(0);
            play.Until(() => root.localScale.x > 1.05f, "the beast to grow");
            // The stored damage is read from a private field by name.
            play.Until(() => Inspector.Get<float>(ability, "m_storedPendingDamage") > 0f, "the stored damage");
            AssertEndsOnReset(ability);
        }
    }
}
