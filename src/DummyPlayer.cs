/*
 * A PlayerBase that, after base startup, initialises its TapController with fixed flags.
 */
using UnityEngine;

public class DummyPlayer : PlayerBase {

    public override void Start()
    {
        base.Start();
        TapController.Initialise(false, false, true);
    }
}
