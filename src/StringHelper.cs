/*
 * Parses loose boolean words and reverses strings. ParseBool lazily fills the shared lookup from
 * the two public word arrays, lower-cases its input, and returns the default for any unlisted
 * word. "YES" gives true and "maybe" gives the default.
 */
using System.Collections.Generic; 

public class StringHelper
{
    public static string[] affirmativeBool = new string[]{"true", "yes"};
    public static string[] negativeBool = new string[]{"false", "no"};
    public static Dictionary<string, bool> boolDictionary = new Dictionary<string, bool>();
    
    private static void SetupDictionary() 
	{
		foreach(string s in affirmativeBool)
		{
			boolDictionary[s] = true;
		}
		
		foreach(string s in negativeBool)
		{
			boolDictionary[s] = false;
		}
	}
	
	public static bool ParseBool(string boolString) 
	{
		return ParseBool(boolString, false);
	}
	
	public static bool ParseBool(string boolString, bool defaultBool) 
	{
		// The lookup is filled only while it is empty, so words added to the arrays after the
		// first call are not picked up.
		if(boolDictionary.Count <= 0) 
		{
			SetupDictionary();
		}
		
        string lowerString = boolString.ToLower();
		if(!boolDictionary.ContainsKey(lowerString)) 
		{
			return defaultBool;
		}

        return boolDictionary[lowerString];
    }
	
	public static string Reverse(string s)
    {
        char[] charArray = s.ToCharArray();
        System.Array.Reverse( charArray );
        return new string( charArray );
    }
    
}
