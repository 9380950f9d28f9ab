/*
 * Holds a player's inputs for one track, plus the IDs of the champion, character, arena and track.
 * `Serialise` writes the IDs, the name and a NoteContainer object to JSON. NoteContainer is keyed
 * by note index, and each value is the string "quality,type,start,end" in invariant culture. It
 * then base64-encodes the UTF-8 text of that JSON into a "data" field. `Deserialise` reverses
 * this, overwriting the IDs and name and appending the parsed inputs to `Inputs`. Fields not named
 * in the JSON are neither written nor restored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Text;

/// <summary>
/// Simple container storing a track name, and an ordered sequence inputs from the player
/// </summary>
public class PlayerTrackRecord
{
    public AssetID ChampionID;
    public AssetID CharacterID;
    public AssetID ArenaID;

    public AssetID TrackID;
    public string Name;

    public struct PlayerInput
    {
        public enum Type { Invalid = 0, BadTap = 1, Tap = 2, Hold = 3, Flick = 4, Phase2Tap = 5 }

        public int NoteIndex;
        public float StartTime;
        public float EndTime;
        public Type InputType;
        public GameData.HitQuality Quality;
        /// <summary>
        /// Neither this flag nor `HoldInProgress` is written by `Serialise`, so deserialised inputs
        /// leave both false.
        /// </summary>
        public bool HitStarted;    // For holds
        public bool HoldInProgress;
    }

    public Track TrackObject;
    public List<PlayerInput> Inputs;
    public bool Completed;
    /// <summary>
    /// Neither this nor `Completed` is written by `Serialise`.
    /// </summary>
    public float EndTime;

    public PlayerTrackRecord()
    {
        TrackID = new AssetID();
        Inputs = new List<PlayerInput>();
        Completed = false;
    }

    public PlayerTrackRecord(AssetID trackID, Track trackObject)
    {
        TrackID = trackID;
        TrackObject = trackObject;
        Inputs = new List<PlayerInput>();
        Completed = false;
    }

    /// <summary>
    /// `endTime` defaults to 0, for inputs with no duration.
    /// </summary>
    public void Add(int noteIndex, PlayerInput.Type type, GameData.HitQuality quality, float startTime, float endTime = 0)
    {
        PlayerInput newInput = new PlayerInput();
        newInput.StartTime = startTime;
        newInput.EndTime = endTime;
        newInput.InputType = type;
        newInput.Quality = quality;
        newInput.NoteIndex = noteIndex;
        Inputs.Add(newInput);
    }

    public void Add(PlayerInput input)
    {
        Inputs.Add(input);
    }

    public JSONObject Serialise() //Needs to save against champion & track details
    {
        var allData = new JSONObject(JSONObject.Type.OBJECT);
        allData.AddField("Name", this.Name);
        allData.AddField("Character", CharacterID.Serialise());
        allData.AddField("Champion", ChampionID.Serialise());
        allData.AddField("Arena", ArenaID.Serialise());
        allData.AddField("Track", TrackID.Serialise());

        var noteContainer = new JSONObject(JSONObject.Type.OBJECT);
        for (int i = 0; i < Inputs.Count; ++i)
        {
            PlayerInput input = Inputs[i];
            // With Quality 2, Type Hold (3), start 1.5 and end 2.25, the value is "2,3,1.5,2.25".
            // Invariant culture keeps '.' as the decimal mark, so the ',' separators stay
            // unambiguous.
            noteContainer.AddField(input.NoteIndex.ToString(), String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", (int)input.Quality, (int)input.InputType, input.StartTime, input.EndTime));
        }
        allData.AddField("NoteContainer", noteContainer);

        // Base64 turns the whole record into one opaque string field.
        Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(allData.ToString());
        var str = System.Convert.ToBase64String(bytes);

        JSONObject returnObj = new JSONObject();
        returnObj.AddField("data", str);
        // A copy of the track ID sits outside the encoded block, so it can be read without
        // decoding.
        returnObj.AddField("Track", TrackID.Serialise());

        return returnObj;
    }

    public void Deserialise(JSONObject trackData)
    {
        // With a null argument or no "data" field, the record is left unchanged.
        if (trackData != null)
        {
            JSONObject trackDataString = trackData.GetField("data");
            if (trackDataString != null)
            {
                // Throws `FormatException` if the string is not valid base64.
                Byte[] bytes = System.Convert.FromBase64String(trackDataString.str);
                var jsondatastring = System.Text.Encoding.UTF8.GetString(bytes);
                JSONObject playerData = new JSONObject(jsondatastring);

                var trackName = playerData.GetField("Name");

                AssetID championID = Utils.GetAssetIDFromJSON(playerData, "Champion");
                AssetID characterID = Utils.GetAssetIDFromJSON(playerData, "Character");
                AssetID arenaID = Utils.GetAssetIDFromJSON(playerData, "Arena");
                AssetID trackID = Utils.GetAssetIDFromJSON(playerData, "Track");
                // Only the track ID's variant is reset; the other IDs keep what was stored.
                trackID.Variant = AssetID.Version.None; // Reset to None as we are just using this path as our asset.

                var noteContainer = playerData.GetField("NoteContainer");
                CharacterID = characterID;
                ChampionID = championID;
                ArenaID = arenaID;
                TrackID = trackID;
                Name = trackName.str;

                // `keys` and `list` are read as parallel arrays, so inputs are appended in key
                // order.
                for (int i = 0; i < noteContainer.keys.Count; ++i)
                {
                    string noteIndex = noteContainer.keys[i];
                    JSONObject note = noteContainer.list[i];
                    PlayerInput input = new PlayerInput();
                    // Keys were written from `NoteIndex`, and `Int32.Parse` throws on any key that
                    // is not an integer.
                    input.NoteIndex = Int32.Parse(noteIndex);
                    // These defaults are what an entry keeps if it lacks four parts; such entries
                    // are still added.
                    input.InputType = PlayerInput.Type.Tap;
                    input.StartTime = 0;
                    input.EndTime = 0;

                    string[] parts = note.str.Split(new char[] { ',' });
                    if (parts.Length != 4)
                    {
                        Logger.LogWarning("Invalid entry in the player track record!"); //Might be older data stored
                    }
                    else
                    {
                        // Reverses the field order of `Serialise`, e.g. "2,3,1.5,2.25" gives
                        // Quality 2, Type Hold, start 1.5 and end 2.25.
                        input.Quality = (GameData.HitQuality)Int32.Parse(parts[0]);
                        input.InputType = (PlayerInput.Type)Int32.Parse(parts[1]);
                        input.StartTime = Single.Parse(parts[2], CultureInfo.InvariantCulture);
                        input.EndTime = Single.Parse(parts[3], CultureInfo.InvariantCulture);
                    }

                    // Appends to the existing `Inputs`, so deserialising twice duplicates entries.
                    Add(input);
                }
            }
        }
    }
}
