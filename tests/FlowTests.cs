/*
 * Drives the game's flow through Play: booting into the starting state and screen, state and
 * screen changes with their refusals, the popup queue, and a Transition run while game time is
 * stopped. Destroyed objects are checked with Unity's overloaded == inside Assert.True.
 * Assert.Null compares references, so it would still see a destroyed object as present.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Game's states, a state's screens, PopupManager's queue and Transition.</summary>
public class FlowTests
{
    [Fact]
    public void BootEntersTheStartingStateAndItsFirstScreen()
    {
        using (Play play = new Play())
        {
            play.Frames(1);

            Assert.Equal("FrontEnd", play.State.name);
            Assert.Equal("LandingScreen", play.Screen.name);
            // Booting must also raise no exceptions.
            Assert.Empty(StandInEngine.Exceptions);
        }
    }

    [Fact]
    public void StateChangeEntersTheNewStateAndRefusesTheSameStateAgain()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            UIState frontEnd = play.State;

            // The new state starts on its loading screen.
            play.Game.RequestStateChange("Gameplay");
            UIState gameplay = play.State;
            Assert.Equal("Gameplay", gameplay.name);
            Assert.Equal("LoadingScreen", play.Screen.name);

            play.Game.RequestStateChange("Gameplay");
            Assert.Same(gameplay, play.State);
            Assert.True(play.LogHas("Can't change to the same state: Gameplay"));

            // The old state stays until its screen has eased out, then goes.
            Assert.True(frontEnd != null);
            // Half a second lets the old state's screen finish easing out, after which the state
            // is destroyed.
            play.Seconds(0.5f);
            Assert.True(frontEnd == null);
        }
    }

    [Fact]
    public void ScreenChangeGoesBackToThePreviousScreenAndAMissingPrefabIsRefused()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            UIScreen landing = play.Screen;

            play.State.RequestScreenChange("LoadingScreen");
            play.Frames(1);
            Assert.Equal("LoadingScreen", play.Screen.name);
            play.Seconds(0.5f);
            // The previous screen is destroyed after easing out, yet going back rebuilds it, so
            // the state keeps its screen history by name.
            Assert.True(landing == null);

            play.State.RequestScreenBack();
            play.Frames(1);
            Assert.Equal("LandingScreen", play.Screen.name);

            // Back on the first screen has nowhere to go, so it stays.
            play.State.RequestScreenBack();
            play.Frames(1);
            Assert.Equal("LandingScreen", play.Screen.name);

            // A screen with no prefab is refused with a warning; the old screen still eases out, leaving none.
            play.State.RequestScreenChange("NoSuchScreen");
            play.Seconds(0.5f);
            Assert.True(play.LogHas("Warning: Failed to load prefab for screen [NoSuchScreen]"));
            Assert.True(play.Screen == null);
        }
    }

    [Fact]
    public void PopupsShowOneAtATimeLowestTypeFirstThenAllComplete()
    {
        using (Play play = new Play())
        {
            // The landing screen's sign-in choice comes first: staying anonymous closes it.
            play.Until(() => Object.FindObjectOfType<LoginPopup>() != null, "the login popup");
            play.Press("Anonymous");
            play.Until(() => Object.FindObjectOfType<Popup>() == null, "the login popup to close");
            List<string> shown = new List<string>();
            int completes = 0;
            MessageSystem.Receive(Message.AllPopupsComplete, data => completes++);

            // The info popup is sent first, but the error popup is shown first because the queue
            // shows the lowest type first.
            MessageSystem.Send(Message.ShowPopup, new GenericInfoPopupInitData("Info", "second", () => shown.Add("info")));
            MessageSystem.Send(Message.ShowPopup, new GenericErrorPopupInitData("Error", "first", () => shown.Add("error")));
            play.Frames(1);

            Popup[] open = Object.FindObjectsOfType<Popup>();
            Assert.Single(open);
            Assert.Equal(PopupType.GenericError, open[0].Type);

            // Closing the error popup opens the info popup. Completion is not reported while a
            // popup is still queued.
            play.Press("OK");
            play.Until(() => Object.FindObjectOfType<GenericInfoPopup>() != null, "the info popup");
            Assert.Equal(0, completes);
            Assert.Single(Object.FindObjectsOfType<Popup>());

            play.Press("OK");
            // The completion message fires once, and only after the last popup closes.
            play.Until(() => Object.FindObjectOfType<Popup>() == null, "the popups to close");
            Assert.Equal(new[] { "error", "info" }, shown);
            Assert.Equal(1, completes);
        }
    }

    [Fact]
    public void TransitionEasesInOverItsDurationInUnscaledTime()
    {
        using (Play play = new Play())
        {
            GameObject go = new GameObject("Panel");
            Transition transition = go.AddComponent<Transition>();
            transition.Duration = 1f;
            transition.AnimatePosition = true;
            transition.PositionOffset = new Vector3(0f, -200f, 0f);
            transition.PositionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // With game time stopped, the transition must run on unscaled time to move at all.
            Time.timeScale = 0f;

            transition.Trigger();
            // Triggering jumps straight to the full offset.
            Assert.Equal(-200f, go.transform.localPosition.y, 3);
            Assert.True(transition.Running);

            play.Seconds(0.5f);
            // With the linear curve, half the duration puts the panel near -100. The range allows
            // for frame steps.
            Assert.InRange(go.transform.localPosition.y, -110f, -90f);

            play.Seconds(0.6f);
            Assert.Equal(0f, go.transform.localPosition.y, 3);
            Assert.False(transition.Running);
        }
    }
}
