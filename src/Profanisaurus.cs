/*
 * Loads a word list and rejects any name that contains one of the words as a substring, ignoring
 * case. The list comes from a base64-encoded text resource decoded as UTF-8, one word per line.
 * Creating the lazy singleton triggers OnEnable, which fills the list before CheckName reads it.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;

/// <summary>
/// Filter naughty words, based on Profanisaurus.
/// </summary>
public class Profanisaurus : ScriptableObject
{
    private static Profanisaurus s_instance;

    public static Profanisaurus Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = ScriptableObject.CreateInstance<Profanisaurus>();
            }
            return s_instance;
        }
    }

    List<string> m_disallowedWords;

    private void OnEnable()
    {
        m_disallowedWords = new List<string>();

        // If the resource is missing, the list stays empty and every name passes.
        TextAsset words = Resources.Load("words") as TextAsset;
        if(words != null)
        {
            byte[] data = Convert.FromBase64String(words.text);
            string decodedWords = Encoding.UTF8.GetString(data);
            if(!string.IsNullOrEmpty(decodedWords))
            {
                StringReader reader = new StringReader(decodedWords);
                string line = null;

                while( (line = reader.ReadLine()) != null)
                {
                    m_disallowedWords.Add(line);
                }
            }

        }
    }

    public static bool CheckName(string name)
    {
        bool valid = true;

        if(Instance.m_disallowedWords != null)
        {
            foreach(string word in Instance.m_disallowedWords)
            {
                // Empty lines are skipped, since an empty string would match every name. With the
                // word "ab", the name "xABy" is rejected.
                if(!string.IsNullOrEmpty(word) && name.ToLower().Contains(word.ToLower()) )
                {
                    valid = false;
                    break;
                }
            }
        }

        return valid;
    }
}
