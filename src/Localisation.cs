/*
 * Holds static per-language string tables and resolves keys to text, choosing the language from
 * the device setting limited to an approved list. ParseData completes once: it picks the language,
 * reads rows from a TSVParser on the scene object named Strings, and stores only the current
 * language's column. LocString looks up a key, adding hard-coded fallback strings when needed, and
 * passes unknown text to LocStringComplex, which replaces each [[key]] tag with its localised
 * value. All state is static, so every caller shares one language and one set of tables.
 */
using System.Collections.Generic;
using UnityEngine;


public class Localisation : MonoBehaviour
{

    // ==================================
    // set these to size of lanugage list
    public static string[] languageCodes = new string[] { "en", "fr", "it", "ge", "sp", "bz", "kr", "cn", "ru", "jp", "tu" };
    /// <summary>
    /// Indexed in parallel with languageCodes. SetupLanguage compares these names, ignoring case,
    /// with the name of Application.systemLanguage, so each entry must match that name's spelling.
    /// </summary>
    public static string[] languageNames = new string[] { "English", "French", "Italian", "German", "Spanish", "Portuguese", "Korean", "Chinese", "Russian", "Japanese", "Turkish" };

    /// <summary>
    /// Index into languageCodes of the active language, set by SetupLanguage.
    /// </summary>
    public static int currentIndex = 0;
    public static string currentCode = "en";
    // string in store / console. "system" - means react to system language / non system lang store declared 
    public static string useSystemLanguage = "system";

    /// <summary>
    /// Semicolon-separated codes. The first entry is the fallback language, and a device language
    /// is accepted only when its code occurs in this string.
    /// </summary>
    public static string approvedLanguages = "en";

    /// <summary>
    /// Maps each language code to a table of key to text.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();

    public static string hardCoded_Loading_Key = "LOADING";
    /// <summary>
    /// One entry per language in languageCodes order, read by index in InitHardcodedStrings, so
    /// both arrays must have the same length.
    /// </summary>
    public static string[] hardCoded_Loading = new string[] {
        "LOADING", // EN
        "CHARGEMENT", // FR
        "CARICAMENTO...", // IT
        "LADE", // GE
        "CARGANDO", // SP
        "CARREGANDO", // PT
        "불러오는 중", // KR
        "加载", // CN
        "ЗАГРУЗКА", // RU
        "ロード中", // JP
        "YÜKLENİYOR" // TU
    };

    public static string[] hardCoded_Keys = new string[]
    {
        hardCoded_Loading_Key
    };
    /// <summary>
    /// Row j holds the per-language texts for hardCoded_Keys[j].
    /// </summary>
    public static string[][] hardCoded_Strings = new string[][]
    {
        hardCoded_Loading
    };

    /// <summary>
    /// Paired arrays: a text equal to replaceStrings[i] is swapped for withStrings[i] before
    /// LocString looks it up.
    /// </summary>
    public static string[] replaceStrings = new string[0];
    public static string[] withStrings = new string[0];

    /// <summary>
    /// Set only once the Strings object is found, so ParseData retries on every call until then.
    /// </summary>
    public static bool initialised = false;

    public static string OPEN_GLYPH = "[[";
    public static string CLOSE_GLYPH = "]]";

    private void Start()
    {
        ParseData();
    }

    public static void InitHardcodedStrings(bool setupLanguage)
    {
        if (setupLanguage)
        {
            SetupLanguage();
        }

        for (int i = 0; i < languageCodes.Length; i++)
        {
            {
                var code = languageCodes[i];
                for (int j = 0; j < hardCoded_Keys.Length; j++)
                {
                    // Added without force, so text already loaded from data for the same key is
                    // kept.
                    var str = hardCoded_Strings[j][i];
                    AddString(hardCoded_Keys[j], code, str, false);
                }
            }
        }
    }

    private static int IndexOfCode(string code)
    {
        // Matching ignores case, and the method returns -1 when no code matches.
        code = code.ToLower();
        for (int c = 0; c < languageCodes.Length; c++)
        {
            var thisCode = languageCodes[c].ToLower();
            if (code == thisCode)
            {
                return c;
            }
        }
        return -1;
    }

    public static void SetupLanguage()
    {
        var approvedLanguages = Localisation.approvedLanguages;
        int defaultLanguage = 0;
        // For example, "en;fr" splits into en and fr, which makes index 0 the default.
        var splitApprovedLanguages = approvedLanguages.Split(';');
        if (splitApprovedLanguages.Length > 0)
        {
            var firstApprovedLanguage = splitApprovedLanguages[0].ToLower();
            for (int i = 0; i < languageCodes.Length; i++)
            {
                if (languageCodes[i].ToLower() == firstApprovedLanguage)
                {
                    defaultLanguage = i;
                    break;
                }
            }
        }

        // Figures out what language the phone is currently set to
        int foundIndex = -1;
        if (foundIndex <= -1)
        {
            var systemLanguage = Application.systemLanguage.ToString();
            for (int i = 0; i < languageNames.Length; i++)
            {
                var languageName = languageNames[i];
                if (languageName.ToLower() == systemLanguage.ToLower())
                {
                    foundIndex = i;
                    break;
                }
            }
        }

        // The device language is kept only if it is the default or its code appears as a substring
        // of approvedLanguages. For example, with "en;fr" a French device gets fr, while an
        // Italian or unmatched device falls back to en.
        if (foundIndex == -1 || foundIndex >= languageCodes.Length)
        {
            foundIndex = defaultLanguage;
        }
        else if (foundIndex != defaultLanguage && !approvedLanguages.ToLower().Contains(languageCodes[foundIndex].ToLower()))
        {
            foundIndex = defaultLanguage;
        }

        // Active language
        currentIndex = foundIndex;
        currentCode = languageCodes[currentIndex];
    }

    public static void Reset()
    {
        initialised = false;
        ClearDictionaries();
    }

    public static void ParseData()
    {
        if (initialised)
        {
            return;
        }

        SetupLanguage();

        GameObject stringsObject = GameObject.Find("Strings");
        if (stringsObject != null)
        {
            TSVParser parser = stringsObject.GetComponent<TSVParser>();
            if (parser != null)
            {
                var parsedData = parser.Parse();
                if (parsedData != null)
                {
                    // Tables are rebuilt only when the data has rows, so an empty parse keeps any
                    // strings already added.
                    if (parsedData.Count > 0)
                    {
                        InitDictionaries();
                    }
                    CreateStringsFromData(parsedData);
                }
            }
            initialised = true;
        }
    }

    public static void CreateStringsFromData(List<Dictionary<string, string>> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            var loc = data[i];
            CreateStringFromData(loc);
        }
    }

    public static void CreateStringFromData(Dictionary<string, string> data)
    {
        var id = TSVParser.SafelyGetDataString(data, "ID");
        // Only the current language's column is read, with an empty string when the row lacks it,
        // so through this path other languages get only hard-coded strings.
        var localised = TSVParser.SafelyGetDataString(data, currentCode, string.Empty);
        AddString(id, currentCode, localised);
    }

    public static void ClearDictionaries()
    {
        strings.Clear();
        foreach (var code in languageCodes)
        {
            strings[code] = new Dictionary<string, string>();
        }
    }

    public static void InitDictionaries()
    {
        ClearDictionaries();
    }

    public static void AddString(string id, string code, string localised)
    {
        AddString(id, code, localised, true);
    }

    public static void AddString(string id, string code, string localised, bool force)
    {
        if (!strings.ContainsKey(code))
        {
            strings[code] = new Dictionary<string, string>();
        }
        if (force || !strings[code].ContainsKey(id))
        {
            // The two-character sequence backslash-n becomes a real line break. With force false,
            // an existing entry is left untouched.
            strings[code][id] = localised.Replace("\\n", "\n");
        }
    }

    public static void ReplaceString(string id, string languageCode, string text)
    {
        ParseData();

        // No language specified
        if (string.IsNullOrEmpty(languageCode))
        {
            // A null or empty code applies the replacement to every language.
            foreach (var eachLanguageCode in languageCodes)
            {
                ReplaceString(id, eachLanguageCode, text);
            }
            return;
        }

        if (!strings.ContainsKey(languageCode))
        {
            return;
        }

        // Only existing keys are replaced; an unknown key is ignored rather than added.
        if (!strings[languageCode].ContainsKey(id))
        {
            return;
        }
        strings[languageCode][id] = text;
    }

    public static bool HasString(string id)
    {
        // currentCode has no dictionary before any init.
        return strings.ContainsKey(currentCode) && strings[currentCode].ContainsKey(id);
    }

    public static string LocString(string text)
    {
        return LocString(text, currentCode);
    }

    public static string LocString(string text, string code)
    {
        return LocString(text, code, false);
    }

    public static string LocString(string text, bool suppressWarnings)
    {
        return LocString(text, currentCode, suppressWarnings);
    }

    public static string LocString(string text, string code, bool suppressWarnings)
    {
        ParseData();

        var replaceIndex = System.Array.IndexOf(replaceStrings, text);
        if (replaceIndex > -1)
        {
            text = withStrings[replaceIndex];
        }

        // Only the current language, or a language with no dictionary yet, gets hard-coded fallbacks
        // lazily, so other codes may still miss and go through tag resolution.
        if (!strings.ContainsKey(code) || (!strings[code].ContainsKey(text) && code == currentCode))
        {
            // data is not loaded yet, so add manual loading support
            InitHardcodedStrings(false);
        }

        // Text that is still not a key is treated as a template, such as "Score: [[POINTS]]".
        if (!strings[code].ContainsKey(text))
        {
            return LocStringComplex(text, code, suppressWarnings);
        }

        return strings[code][text];
    }

    public static string LocStringComplex(string text)
    {
        return LocStringComplex(text, currentCode);
    }

    public static string LocStringComplex(string text, string code)
    {
        return LocStringComplex(text, code, false);
    }

    public static string LocStringComplex(string text, bool suppressWarnings)
    {
        return LocStringComplex(text, currentCode, suppressWarnings);
    }

    public static string LocStringComplex(string text, string code, bool suppressWarnings)
    {
        if (text == string.Empty)
        {
            return text;
        }
        text = text.Replace("\\n", "\n");

        int openIndex = text.IndexOf(OPEN_GLYPH);
        if (openIndex <= -1)
        {
            return text;
        }
        int closeIndex = text.IndexOf(CLOSE_GLYPH);
        if (closeIndex <= -1)
        {
            if (!suppressWarnings)
            {
                Logger.LogWarning(LogChannel.Localisation, "Localisation: Failed to localise string - " + text);
            }
            return text;
        }

        // For example, in "Go [[OK]]!" the open glyph is at 3, so the tag starts at 5. The close
        // glyph at 7 gives a tag length of 2 ("OK"), and the text resumes at 9 with "!".
        int startTag = openIndex + OPEN_GLYPH.Length;
        int lengthTag = closeIndex - startTag;
        int endTag = closeIndex + CLOSE_GLYPH.Length;

        var tagText = text.Substring(startTag, lengthTag);
        // The tag is looked up as a key itself; an unknown key with no glyphs comes back as its
        // bare text, without brackets.
        tagText = LocString(tagText, code);

        var startText = text.Substring(0, openIndex);

        string remainingText = string.Empty;
        if (text.Length > endTag)
        {
            var remainingLength = text.Length - endTag;
            remainingText = text.Substring(endTag, remainingLength);
        }

        var localisedString = startText + tagText + remainingText;
        // Repeats while both glyphs remain, which handles several tags and tags that appear inside
        // a looked-up value.
        if (localisedString.Contains(OPEN_GLYPH) && localisedString.Contains(CLOSE_GLYPH))
        {
            return LocStringComplex(localisedString, code);
        }
        else
        {
            return localisedString;
        }
    }

    public static string GetLanguageCode()
    {
        // Returns an empty string when the index is negative.
        if (currentIndex > -1)
        {
            return languageCodes[currentIndex];
        }
        return string.Empty;
    }
}
