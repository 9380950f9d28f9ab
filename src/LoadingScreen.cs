using UnityEngine;

/// <summary>
/// This is the screen that will be loaded when we need to load things in. 
/// </summary>
public class LoadingScreen : UIScreen
{
    /*
    ================================================================================================
    PUBLIC
    ================================================================================================
    */
    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        // Shown on entry and hidden again on exit, so the background never outlives this screen.
        MessageSystem.Send(Message.ShowGameplayBackground);
    }

    /// <summary>
    /// Hides the background before the base exit runs, mirroring the order used on entry.
    /// </summary>
    public override void OnScreenExit()
    {
        MessageSystem.Send(Message.HideGameplayBackground);
        base.OnScreenExit();
    }
}
