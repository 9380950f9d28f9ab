// Stand-in for TextMeshPro (TMPro): text components that hold their text and colour, an input field that
// runs its character validation on typed characters, and a dropdown that holds its options and shows the
// chosen one in its caption. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public enum CharacterValidation
        {
            None,
            Digit,
            Integer,
            Decimal,
            Alphanumeric,
            Name,
            Regex,
            EmailAddress,
            CustomValidator
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_text = "";
        public CharacterValidation characterValidation;
        public TMP_InputValidator inputValidator;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? "";
                onValueChanged.Invoke(m_text);
            }
        }

        /// <summary>Not Unity API: the player types characters into the field, then leaves it (onEndEdit).</summary>
        public void Type(string typed)
        {
            int caret = m_text.Length;
            foreach (char ch in typed)
            {
                char accepted = ch;
                // Only Name and CustomValidator filter typed characters here. Digit, Integer,
                // Decimal, Alphanumeric, Regex and EmailAddress let every character through,
                // unlike TMP, which checks them. Name only drops characters other than letters,
                // spaces and apostrophes, and does not capitalise words as TMP does.
                if (characterValidation == CharacterValidation.CustomValidator && inputValidator != null)
                {
                    accepted = inputValidator.Validate(ref m_text, ref caret, ch);
                }
                else if (characterValidation == CharacterValidation.Name && !(char.IsLetter(ch) || ch == ' ' || ch == '\''))
                {
                    accepted = '\0';
                }
                if (accepted != '\0' && characterValidation != CharacterValidation.CustomValidator)
                {
                    m_text = m_text.Insert(caret, accepted.ToString());
                    caret++;
                }
                onValueChanged.Invoke(m_text);
            }
            onEndEdit.Invoke(m_text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        /// <summary>Shows the selected option's text.</summary>
        public TMP_Text captionText;
        [SerializeField] private int m_value;

        /// <summary>The selected option's index; the player's choice.</summary>
        public int value
        {
            get { return m_value; }
            set
            {
                // The index is stored unclamped here and no onValueChanged event is raised. TMP
                // clamps the value to the option range and invokes onValueChanged. An index
                // outside the options shows an empty caption.
                m_value = value;
                RefreshShownValue();
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                this.options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_value >= 0 && m_value < options.Count ? options[m_value].text : string.Empty;
            }
        }
    }
}
