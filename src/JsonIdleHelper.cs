using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class JsonIdleHelper : MonoBehaviour
{
    public static bool showLog = true;

    /// <summary>
    /// Read a JSON object handy for turning it to a dictionary of key / value pairs, uses sanitise default true
    /// </summary>
    /// <param name="jsonData">"JSON object</param>
    /// <returns> Return Dictionary </returns>
    public static Dictionary<string, string> DictionaryFromJSON(JSONObject jsonData)
    {
        return DictionaryFromJSON(jsonData, true);
    }

    /// <summary>
    /// Read a JSON object handy for turning it to a dictionary of key/value pairs
    /// </summary>
    /// <param name="jsonData">"JSON object</param>
    /// <returns> Return Dictionary </returns>
    public static Dictionary<string, string> DictionaryFromJSON(JSONObject jsonData, bool sanitise)
    {
        Dictionary<string, string> output = new Dictionary<string, string>();

        if (jsonData != null && jsonData.list != null)
        {
            for (int i = 0; i < jsonData.list.Count; i++)
            {
                string key = string.Empty;
                JSONObject curObject = null;

                // Array entries have no key, so only their children are added.
                if (jsonData.keys != null && i < jsonData.keys.Count)
                {
                    key = jsonData.keys[i];
                    curObject = jsonData[key];
                }
                else
                {
                    curObject = jsonData.list[i];
                }

                // 1st
                string value = curObject.ToString();
                // The first occurrence of a key wins, at the top level or nested.
                if (key != null && key.Length > 0 && !output.ContainsKey(key))
                {
                    output[key] = value;
                }
                else
                {
                    if (showLog)
                    {
                        Logger.Log("Already contains key " + key + " for value " + value);                           
                    }
                }

                // DEEPER
                Dictionary<string, string> valueObject = DictionaryFromJSON(curObject, sanitise);

                foreach (KeyValuePair<string, string> curPair in valueObject)
                {
                    // With sanitising off, nested values keep their quotes.
                    if (!output.ContainsKey(curPair.Key))
                    {
                        output[curPair.Key] = sanitise ? curPair.Value.Replace("\"", string.Empty) : curPair.Value;
                    }
                    else
                    {
                        if (showLog)
                        {
                            Logger.Log("Already contains key " + curPair.Key + " for value " + curPair.Value); 
                        }
                    }
                }
            }
        }

        return output;
    }

    /// <summary>
    /// Get JSON object from API data response 
    /// </summary>
    /// <param name="jsonResponse">"response from API</param>
    /// <param name="elementKey">What element we want to look at</param>
    /// <returns> <Element String > JSONObject </returns>
    public static JSONObject GetElementFromJSONResponse(string jsonResponse, string elementKey)
    {
        JSONObject jsonDict = new JSONObject(jsonResponse);
        return GetElementFromJSONResponse(jsonDict, elementKey);
    }


    /// <summary>
    /// Get JSON object from API data response 
    /// </summary>
    /// <param name="jsonResponseData">"response as a JSON object</param>
    /// <param name="elementKey">What element we want to look at</param>
    /// <returns> <Element String > JSONObject </returns>
    public static JSONObject GetElementFromJSONResponse(JSONObject jsonResponseData, string elementKey)
    {
        // An array has a list but no keys, and has no element to return.
        if (jsonResponseData == null || jsonResponseData.list == null || jsonResponseData.keys == null || jsonResponseData.keys.Count <= 0)
        {
            return null;
        }

        int elementIndex = jsonResponseData.keys.IndexOf(elementKey);

        if (elementIndex <= -1)
        {
            return null;
        }
        return jsonResponseData.list[elementIndex];
    }

    /// <summary>
    /// Get Status Code from api response data
    /// </summary>
    /// <para JSON Format>
    /// {
    /// "status": 200,
    /// "data": {
    /// "response": {
    /// "success": true
    /// }
    ///}
    /// </para>
    /// <param name="jsonResponse">"response of the API</param>
    /// <returns> <Status Code String > int </returns>
    
    public static int GetStatusCodeFromJSONResponse(string jsonResponse)
    {
        JSONObject statusObject = GetElementFromJSONResponse(jsonResponse, "status");

        if (statusObject == null)
        {
            return 0;
        }
        return IntFromObject(statusObject, 0);
    }

    /// <summary>
    /// Get JSON object from API Data Response
    /// </summary>
    /// <para JSON Format>
    /// {
    /// "status": 200,
    /// "data": {
    /// "response": {
    /// "success": true
    /// }
    ///}
    /// </para>
    /// <param name="jsonResponse">"response of the API</param>
    /// <returns> <Element String > JSONObject </returns>
    public static JSONObject GetDataFromJSONResponse(string jsonResponse)
    {
        return GetElementFromJSONResponse(jsonResponse, "data");
    }

    /// <summary>
    /// Get a list of generic entity JSON objects from an API JSON response string
    /// </summary>
    /// <para JSON Format>
    /// {
    /// eg response
    /// </para>
    /// <param name="jsonResponse">"response of the API</param>
    /// <param name="listKey">The key of the object containing a list of entities to parse into list</param>
    /// <returns> <Element String > JSONObject </returns>
    public static List<JSONObject> GetEntityListFromJSONResponse(string jsonResponse, string listKey)
    {
        JSONObject dataObject = GetDataFromJSONResponse(jsonResponse);
        if (dataObject == null)
        {
            return null;
        }
        return GetEntityListFromJSONResponse(dataObject, listKey);
    }


    /// <summary>
    /// Get a list of generic entity JSON objects from an API JSON data response object
    /// </summary>
    /// <para JSON Format>
    /// {
    /// "status": 200,
    /// "data": {
    /// "response": {
    /// "success": true
    /// }
    ///}
    /// </para>
    /// <param name="responseData">"response of the API</param>
    /// <param name="listKey">The key of the object containing a list of entities to parse into list</param>
    /// <returns> <Element String > JSONObject </returns>
    public static List<JSONObject> GetEntityListFromJSONResponse(JSONObject responseData, string listKey)
    {
        return GetEntityListFromJSONData(responseData, listKey);
    }


    /// <summary>
    /// Get a list of generic entity JSON objects from an API JSON data object
    /// </summary>
    /// <para JSON Format>
    /// {
    /// "status": 200,
    /// "data": {
    /// "response": {
    /// "success": true
    /// }
    ///}
    /// </para>
    /// <param name="dataObject">"data response of the API</param>
    /// <param name="listKey">The key of the object containing a list of entities to parse into list</param>
    /// <returns> <Element String > JSONObject </returns>
    public static List<JSONObject> GetEntityListFromJSONData(JSONObject dataObject, string listKey)
    {
        List<JSONObject> entityList = null;

        // The data object must not be null, or this throws; an array or primitive has no keys.
        int entityKeyIndex = dataObject.keys == null ? -1 : dataObject.keys.IndexOf(listKey);
        if (entityKeyIndex <= -1)
        {
            return entityList;
        }

        JSONObject entityListObject = dataObject.list[entityKeyIndex];
        if (entityListObject.list == null || entityListObject.list.Count <= 0)
        {
            return entityList;
        }

        entityList = new List<JSONObject>();
        foreach (JSONObject curObj in entityListObject.list)
        {
            // An entry with a null keys list throws here.
            if (!curObj.keys.Contains("entityId"))
            {
                continue;
            }
            entityList.Add(curObj);
        }

        return entityList;
    }

    /// <summary>
    /// Get JSON sub object from API Data Response
    /// </summary>
    /// <para JSON Format>
    /// eg "data": {
    /// "player": {
    /// "displayName": "test_player_13",
    /// "modifiers": [],"level": 1,
    /// "experience": 0,"coin": 0,
    /// "createdDate": 1448386534502
    ///}
    ///}
    ///JSONObjectAtPath( jsonObject , "data/player/displayName" ) 
    /// </para>
    /// <param name="jsonObject">The parent JSON object</param>
    /// <param name="path">The child object path eg data/player/displayName</param>
    /// <returns> <SubObject > JSONObject </returns>
    public static JSONObject ObjectAtPath(JSONObject root, string path)
    {
        string[] chunks = path.Split('/');
        if (chunks.Length <= 0) { return null; }

        //put the paths in reverse order as this is best when popping from a stack/list
        //e.g. revresed {"data","player","displayName"}  
        Array.Reverse(chunks);

        //insert the array of paths in a stack;
        Stack<string> paths = new Stack<string>(chunks);

        //pop off the first entry in the stack
        string popedPath = paths.Pop();

        while (root != null && root.keys != null)
        {
            int curPathIndex = root.keys.IndexOf(popedPath);
            if (curPathIndex <= -1)
            {
                return null;
            }

            // Keys and list are parallel, so a key's index also indexes its value.
            root = root.list[curPathIndex];

            if (root == null)
            {
                return null;
            }

            if (paths.Count <= 0)
            {
                return root;
            }

            popedPath = paths.Pop();
        }

        return null;

    }

    /// <summary>
    ///  Returns a sanitised string
    /// </summary>
    /// <para>
    /// JSON data can hold elements as part of a string,
    /// they will come in format "\"isoCountryDialCode\":\"+44\""
    /// so we just need to sanitise that string to remove and \"
    /// to give the string format "isoCountryDialCode":"+44"
    /// </para>       
    /// <param name="stringIn">The string to sanitise</param>
    /// <returns>The Sanitised value 'isoCountryDialCode':'+44'  as a string</returns>
    public static string SanitiseString(string stringIn)
    {
        //need to sanitize the strings to remove "
        return stringIn.Replace("\"", string.Empty);
    }

    /// <summary>
    ///  Returns a sanitised string
    /// </summary>
    /// <para>
    /// JSON data can hold elements as part of a string,
    /// they will come in format "\"isoCountryDialCode\":\"+44\""
    /// so we just need to sanitise that string to remove and \"
    /// to give the string format "isoCountryDialCode":"+44"
    /// </para>       
    /// <param name="stringIn">The string to sanitise</param>
    /// <returns>The Sanitised value 'isoCountryDialCode':'+44'  as a string</returns>
    public static string SanitiseStringExtents(string stringIn)
    {
        // Strips one pair of surrounding quotes only when both ends have one; e.g. "\"abc\""
        // becomes abc.
        if (stringIn.Length <= 0) { return stringIn; }
        // A single-character string of one quote counts as both ends and becomes empty.
        if (stringIn[0] != '\"' || stringIn[stringIn.Length - 1] != '\"') { return stringIn; }

        stringIn = stringIn.Substring(1, Math.Max(stringIn.Length - 2, 0));

        return stringIn;

    }

    /// <summary>
    ///  Converts a JSON object to an int
    /// </summary>
    /// <para>
    /// JSON Key value pair "level": 1,
    /// Get int from the "level" key 
    /// </para>      
    /// <param name="JsonObject">"level": 1<JsonObject string</param>
    /// <param name="defaultValue">Value to return if conversion to an int fails</param>
    /// <returns>The JSON value in a int representation</returns>

    public static int IntFromObject(JSONObject jsonObject, int defaultValue)
    {
        int output = defaultValue;
        if (jsonObject != null) {
            string str = SanitiseString(jsonObject.ToString());
            // TryParse sets output to 0 on failure, so the default is put back.
            if (!int.TryParse(str, out output))
            {
                output = defaultValue;
            }
        }

        return output;
    }

    /// <summary>
    ///  Converts a JSON object to an long
    /// </summary>
    /// <para>
    /// JSON Key value pair "level": 1,
    /// Get int from the "level" key 
    /// </para>      
    /// <param name="JsonObject">"level": 1<JsonObject string</param>
    /// <param name="defaultValue">Value to return if conversion to an long fails</param>
    /// <returns>The JSON value in a long representation</returns>

    public static long LongFromObject(JSONObject jsonObject, long defaultValue)
    {
        long output = defaultValue;
        if (jsonObject != null) {
            string str = SanitiseString(jsonObject.ToString());
            if (!long.TryParse(str, out output))
            {
                output = defaultValue;
            }
        }
        return output;
    }

    /// <summary>
    ///  Converts a JSON object to an double
    /// </summary>
    /// <para>
    /// JSON Key value pair "level": 1,
    /// Get double from the "level" key 
    /// </para>      
    /// <param name="JsonObject">"level": 1<JsonObject string</param>
    /// <param name="defaultValue">Value to return if conversion to an double fails</param>
    /// <returns>The JSON value in a double representation</returns>
    public static double DoubleFromObject(JSONObject jsonObject, double defaultValue)
    {
        double output = defaultValue;
        if (jsonObject != null) {
            string str = SanitiseString(jsonObject.ToString());
            if (!double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out output))
            {
                output = defaultValue;
            }
        }
        return output;
    }

    /// <summary>
    ///  Converts a JSON object to an float
    /// </summary>
    /// <para>
    /// JSON Key value pair "level": 1,
    /// Get float from the "level" key 
    /// </para>      
    /// <param name="JsonObject">"level": 1<JsonObject string</param>
    /// <param name="defaultValue">Value to return if conversion to an float fails</param>
    /// <returns>The JSON value in a float representation</returns>
    public static float FloatFromObject(JSONObject jsonObject, float defaultValue)
    {
        float output = defaultValue;
        if (jsonObject != null) {
            string str = SanitiseString(jsonObject.ToString());
            if (!float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out output))
            {
                output = defaultValue;
            }
        }
        return output;
    }

    /// <summary>
    /// Checks if JSON object value is null
    /// </summary>
    /// <para JSON Format>
    /// eg "created": null,
    ///Check if the "created" key is null 
    /// </para>
    /// <param name="json">" JSON style object to check "created": null</param>
    /// <returns>True if it was null false if there was a value</returns>
    public static bool IsNull(JSONObject json)
    {
        if (json == null) { return true; }
        //eg "created": null
        if (SanitiseStringExtents(json.ToString()) == "null")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Get our custom response dictionary at the end of the json chain
    /// </summary>
    /// <para JSON Format>
    /// eg
    /// "response":{"success":true},
    /// Get the response object
    /// </para>
    /// <param name="json">" jsonResponse string</param>
    /// <returns>returns the response J SON object if found, otherwise null </returns>
    public static JSONObject GetOurResponseObjectFromJSONResponse(string jsonResponse)
    {
        JSONObject dataObject = GetDataFromJSONResponse(jsonResponse);
        if (dataObject == null)
        {
            return null;
        }

        JSONObject ourResponse = ObjectAtPath(dataObject, "response");
        if (ourResponse == null)
        {
            return null;
        }

        return ourResponse;
    }


    /// <summary>
    /// Uses the above method to get the response element "response" from the jsonResponse and then
    /// grabs the "success" inside and parses that to a bool value
    /// </summary>
    /// <para JSON Format>
    /// "response":{"success":true}
    ///</para>
    /// <returns>returns the response object if found, otherwise null </returns>
    public static bool GetOurResponseSuccessFromJSONResponse(string jsonResponse)
    {
        JSONObject responseObject = GetOurResponseObjectFromJSONResponse(jsonResponse);

        if (responseObject == null)
        {
            return false;
        }

        if (responseObject.keys == null)
        {
            return false;
        }

        if (!responseObject.keys.Contains("success"))
        {
            return false;
        }

        // Assumes the quote-free text is a value StringHelper.ParseBool reads; missing response or
        // key gives false.
        string successString = SanitiseStringExtents(responseObject["success"].ToString());
        return StringHelper.ParseBool(successString);
    }
}
