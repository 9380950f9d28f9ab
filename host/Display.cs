using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the renderer would show, as text: the state, its screen and the popup in front, and the
/// buttons the player can press.
/// </summary>
public static class Display
{
    public static string Describe()
    {
        List<string> parts = new List<string>();
        Game game = Object.FindObjectOfType<Game>();
        UIState state = game == null ? null : Inspector.Get<UIState>(game, "m_currentState");
        if (state != null)
        {
            UIScreen screen = Inspector.Get<UIScreen>(state, "m_currentScreen");
            parts.Add(state.name + " > " + (screen == null ? "(no screen)" : screen.name));
        }
        PopupManager popups = Object.FindObjectOfType<PopupManager>();
        Popup popup = popups == null ? null : Inspector.Get<Popup>(popups, "m_activePopup");
        if (popup != null)
        {
            parts.Add("popup " + popup.Type);
        }
        List<string> buttons = new List<string>();
        foreach (Button button in Object.FindObjectsOfType<Button>())
        {
            if (button.interactable && !buttons.Contains(button.name))
            {
                buttons.Add(button.name);
            }
        }
        if (buttons.Count > 0)
        {
            parts.Add("buttons: " + string.Join(", ", buttons));
        }
        return string.Join(" | ", parts);
    }

    /// <summary>
    /// The frontmost active, interactable button of that name (the last one made), or, given an index, the
    /// index-th of them in the order made (from 0).
    /// </summary>
    public static Button FindButton(string name, int index = -1)
    {
        List<Button> found = new List<Button>();
        foreach (Button button in Object.FindObjectsOfType<Button>())
        {
            if (button.name == name && button.interactable)
            {
                found.Add(button);
            }
        }
        int i = index < 0 ? found.Count - 1 : index;
        return i >= 0 && i < found.Count ? found[i] : null;
    }
}
