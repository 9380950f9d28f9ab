using System;
using TMPro;
using UnityEngine;

/// <summary>
/// This class could be used to check that particular characters are allowed to be typed into an
/// input field. This is used to potentially overwrite the default input validator for the TMP
/// component on the device referral/friend code screen. With this class you can return 0 for any
/// keypress ends up being a disallowed character, otherwise you can return the original character
/// parameter passed in.
/// </summary>
public class InputValidator : TMP_InputValidator
{
    private static readonly int s_maxLength = 11;
    private static readonly string s_disallowedChars = "<>";

    bool m_firstEntry;

    InputValidator()
    {
        m_firstEntry = true;
    }

    /// <summary>
    /// Returning the character is the TMP hook's result for input; the character is inserted into
    /// the text at the position here.
    /// </summary>
    public override char Validate(ref string text, ref int pos, char ch)
    {
        // Characters in this set, and input past the max length of 11, return without touching the
        // text or position.
        if (s_disallowedChars.Contains(string.Format("{0}", ch)))
        {
            return ch;
        }

        if (text.Length >= s_maxLength)
        {
            return ch;
        }

        text = text.Insert(pos, string.Format("{0}", ch));
        pos++;

        // The first keypress replaces any existing text, so prefilled text is cleared on the first
        // character typed.
        if (m_firstEntry)
        {
            m_firstEntry = false;
            text = string.Format("{0}", ch);
            pos = 1;
        }

        return ch;
    }
}
