using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// What the renderer would show, as text: the state, its screen and the popup in front, the
/// buttons the player can press, and the input fields and dropdowns with their text.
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
        List<string> fields = new List<string>();
        foreach (TMP_InputField field in Object.FindObjectsOfType<TMP_InputField>())
        {
            if (field.interactable)
            {
                fields.Add(field.name + " \"" + field.text + "\"");
            }
        }
        foreach (TMP_Dropdown dropdown in Object.FindObjectsOfType<TMP_Dropdown>())
        {
            if (dropdown.interactable && dropdown.captionText != null)
            {
                fields.Add(dropdown.name + " \"" + dropdown.captionText.text + "\"");
            }
        }
        if (fields.Count > 0)
        {
            parts.Add("fields: " + string.Join(", ", fields));
        }
        return string.Join(" | ", parts);
    }

    public static Button FindButton(string name, int index = -1)
    {
        return Find<Button>(name, index);
    }

    /// <summary>
    /// The frontmost active, interactable button or field of that name (the last one made), or, given an index,
    /// the index-th of them in the order made (from 0).
    /// </summary>
    public static T Find<T>(string name, int index = -1) where T : Selectable
    {
        List<T> found = new List<T>();
        foreach (T selectable in Object.FindObjectsOfType<T>())
        {
            if (selectable.name == name && selectable.interactable)
            {
                found.Add(selectable);
            }
        }
        int i = index < 0 ? found.Count - 1 : index;
        return i >= 0 && i < found.Count ? found[i] : null;
    }
}
