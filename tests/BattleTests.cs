using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The Gameplay state's match: the lane's notes judged, the AI, damage, the outcome.</summary>
public class BattleTests
{
    /// <summary>Enters Gameplay for a match and runs to the end of the countdown, closing any tutorial shown.</summary>
    public static Track StartMatch(Play play, GameData.GameMode mode, string localChampion = "blaze", string opponentChampion = "frost", string track = "neonpulse")
    {
        play.Frames(1);
        PlayerProgression.Load();
        GameData data = GameData.Instance;
        data.CurrentMode = mode;
        data.CurrentTrack = new AssetID(track);
        data.Difficulty = GameData.DifficultyLevel.easy;
        data.Characters[1] = new AssetID("mika");
        data.Champions[1] = new AssetID(localChampion);
        data.Arenas[1] = new AssetID("dojo");
        data.Characters[0] = new AssetID("rex");
        data.Champions[0] = new AssetID(opponentChampion);
        data.Arenas[0] = new AssetID("rooftop");
        bool countdownDone = false;
        MessageSystem.Receive(Message.CountdownComplete, o => countdownDone = true);
        play.Game.RequestStateChange("Gameplay");
        while (!countdownDone)
        {
            play.Until(() => countdownDone || Object.FindObjectOfType<TutorialPopup>() != null, "the countdown");
            if (!countdownDone)
            {
                play.Press("OK");
                play.Frames(30);
            }
        }
        return Object.FindObjectOfType<Track>();
    }

    [Fact]
    public void ASoloMatchRunsToItsEnd()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.Solo);
            play.Until(() => play.Screen.name.EndsWith("Results"), "the results");
            System.Console.WriteLine(string.Join("\n", play.Log.FindAll(l => !l.StartsWith("[AssetBundles]"))));
            Assert.Empty(StandInEngine.Exceptions);
        }
    }
}
