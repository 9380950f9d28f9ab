using System.Collections.Generic;

using UnityEngine;

public class TSVParser : MonoBehaviour
{

    // Each entry ends with a newline character.
    // If there is more than one entry, they are separated by tab characters and no spaces.
    // The first line holds the headers, which become the keys of each row's dictionary.

    #region Vars
    public string tsvName;
    public TextAsset tsvFile;
    #endregion

    // This is useful in the case of downloading new data from the web.
    public static string DownloadedDataPath()
    {
        return OurStorage.persistentDataPath;
    }

    public static int GetVersionWithFilename(string fileName)
    {
        List<Dictionary<string, string>> tsvData = TSVParser.ParseWithFilename(fileName);
        return TSVParser.GetVersionWithDictionary(tsvData);
    }

    // Helper function for getting numerical data.
    public int GetVersion()
    {
        List<Dictionary<string, string>> tsvData = this.Parse();
        return TSVParser.GetVersionWithDictionary(tsvData);
    }

    /// <summary>
    /// Returns the Version of the first row that has a non-empty one, or -1 if no row does.
    /// Non-numeric text makes int.Parse throw.
    /// </summary>
    public static int GetVersionWithDictionary(List<Dictionary<string, string>> data)
    {
        int version = -1;
        for (int i = 0; i < data.Count; i++)
        {
            Dictionary<string, string> entry = data[i];
            string versionString = TSVParser.SafelyGetDataString(entry, "Version", string.Empty);
            if (versionString != string.Empty)
            {
                version = int.Parse(versionString);
                break;
            }
        }
        return version;
    }

    public List<Dictionary<string, string>> Parse()
    {
        return TSVParser.ParseWithFilename(this.tsvName, this.tsvFile);
    }

    // The main parse function.
    public static List<Dictionary<string, string>> ParseWithFilename(string fileName)
    {
        return TSVParser.ParseWithFilename(fileName, null);
    }

    /// <summary>
    /// Search order: the given asset, then the downloaded path, then Resources "Data/fileName".
    /// Returns an empty list if none is found.
    /// </summary>
    public static List<Dictionary<string, string>> ParseWithFilename(string fileName, TextAsset existing)
    {
        if (existing == null)
        {
            // First check to see if we have an override of data downloaded and ready.
            string pathOverride = TSVParser.DownloadedDataPath() + "/" + fileName;
            existing = System.IO.File.Exists(pathOverride) ? new TextAsset(System.IO.File.ReadAllText(pathOverride)) : null;

            // Second check to see if we've got a default data set in resources.
            if (existing == null)
            {
                string defaultPath = "Data/" + fileName;
                existing = Resources.Load<TextAsset>(defaultPath);
            }
        }

        if (existing == null)
        {
            return new List<Dictionary<string, string>>();
        }


        return TSVParser.Parse(existing.text);
    }

    public static List<Dictionary<string, string>> Parse(string dataString)
    {
        string[,] grid = TSVParser.SplitTsvGrid(dataString);
        return TSVParser.ConsolidateData(grid);
    }

    /// <summary>
    /// Row 0 supplies the keys and each later line becomes one dictionary. GetUpperBound is length
    /// minus one, so with the padding from SplitTsvGrid the loops visit exactly the real cells. For
    /// example, 3 lines of 2 cells give a 3x4 grid with upper bounds 2 and 3.
    /// </summary>
    public static List<Dictionary<string, string>> ConsolidateData(string[,] grid)
    {
        List<string> headers = new List<string>();
        List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();
        for (int y = 0; y < grid.GetUpperBound(1); ++y)
        {
            Dictionary<string, string> rowData = null;
            if (y > 0)
            {
                rowData = new Dictionary<string, string>();
            }

            int headerIndex = 0;
            for (int x = 0; x < grid.GetUpperBound(0); ++x)
            {
                if (y == 0)
                {
                    headers.Add(grid[x, y]);
                    continue;
                }

                string header = headers[headerIndex];
                // Columns with a null or empty header are dropped, such as the empty cell left
                // after a trailing \r. Duplicate headers make Add throw ArgumentException.
                if (header != null && header.Length > 0)
                {
                    // Cells missing from a short row are null in the grid and are stored as null.
                    string value = grid[x, y];
                    rowData.Add(header, value);
                }
                headerIndex++;
            }

            if (rowData != null)
            {
                data.Add(rowData);
            }
        }
        return data;
    }

    public static string[,] SplitTsvGrid(string tsvText)
    {
        // A trailing newline leaves an empty last line, which still becomes a row whose first key
        // maps to "".
        string[] lines = tsvText.Split("\n"[0]);

        // Find the longest line, so we know how wide to make the grid.
        int width = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            // For example, "a\tb\r" splits into "a", "b", "", so the width counts 3.
            string[] row = TSVParser.SplitTsvLine(lines[i]);
            width = Mathf.Max(width, row.Length);
        }

        // Make the grid a little wider and a little taller than it needs to be.
        // This allows us to find the grid boundaries without needing
        // any bounds checking. Unused cells will just be null.
        string[,] outputGrid = new string[width + 1, lines.Length + 1];

        for (int y = 0; y < lines.Length; y++)
        {
            string[] row = TSVParser.SplitTsvLine(lines[y]);
            for (int x = 0; x < row.Length; x++)
            {
                outputGrid[x, y] = row[x];
                // Collapses doubled quotes into one. Surrounding quotes are kept.
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
        }

        return outputGrid;
    }

    public static string[] SplitTsvLine(string line)
    {
        // \r and \n split like tabs, so Windows line endings add an empty trailing cell instead of
        // staying in the last value.
        string[] tabDelimiter = new string[] { "\t", "\r", "\n" };
        string[] splitLine = line.Split(tabDelimiter, System.StringSplitOptions.None);
        return splitLine;
    }

    // Helper functions
    public static string SafelyGetDataString(Dictionary<string, string> data, string key)
    {
        return TSVParser.SafelyGetDataString(data, key, string.Empty);
    }

    public static string SafelyGetDataString(Dictionary<string, string> data, string key, string defaultString)
    {
        string assignmentForDebugging = defaultString;

        // A missing key, a null value and an empty value all return defaultString.
        if (data.ContainsKey(key) == false)
        {
            return assignmentForDebugging;
        }

        try
        {
            assignmentForDebugging = data[key];
        }
        catch (System.Collections.Generic.KeyNotFoundException e)
        {
            Logger.Log(e.Message);
            assignmentForDebugging = string.Empty;
        }

        if (assignmentForDebugging == null || assignmentForDebugging == string.Empty)
        {
            assignmentForDebugging = defaultString;
        }
        return assignmentForDebugging;
    }
}
