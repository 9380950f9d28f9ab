using UnityEngine;

/// <summary>
/// The Collection screen inherits from the ContentSelector class, which is used to display character,
/// arenas and hero list of items. See the ContentSelector.cs file for further comments.
/// </summary>
public class CollectionScreen : ContentSelector
{
    /// <summary>
    /// Overrides (and extends) the base OnScreenEnter function.
    /// Play a tutorial on enter, display a semi transparent background and hide the logo and back, options buttons.
    /// </summary>
    public override void OnScreenEnter()
    {
        // Show the Collection tutorial and set the title bar, background, logo and buttons before
        // the base class sets up the list.
        TutorialManager.Show(Tutorial.Collection);

        MessageSystem.Send(Message.ShowFETitleBar, true);
        MessageSystem.Send(Message.ShowFEBackground, false);
        MessageSystem.Send(Message.ShowFELogo, false);
        MessageSystem.Send(Message.ShowTitleBarButtons, false);

        base.OnScreenEnter();
    }
}
