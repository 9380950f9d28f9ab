// Stand-in for JSONObject, the JSON library the scripts use (not served by NuGet): a small working
// replacement with the members they call. Parsing hands on to System.Text.Json. An object keeps its
// keys and values in two parallel lists, in order, so a key added twice is kept twice; adding a field
// to an array or a null turns it into an object.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool b;
    private double m_number;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            keys = t == Type.OBJECT ? new List<string>() : null;
        }
    }

    /// <summary>Parses JSON text; text that is not JSON gives a null object.</summary>
    public JSONObject(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    private JSONObject(JsonElement element)
    {
        Read(element);
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                SetNumber(element.GetDouble());
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    private void SetNumber(double value)
    {
        type = Type.NUMBER;
        m_number = value;
        n = (float)value;
    }

    public static JSONObject StringObject(string value)
    {
        JSONObject json = new JSONObject(Type.STRING);
        json.str = value;
        return json;
    }

    public static JSONObject Number(double value)
    {
        JSONObject json = new JSONObject();
        json.SetNumber(value);
        return json;
    }

    public bool IsArray
    {
        get { return type == Type.ARRAY; }
    }

    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public JSONObject this[string key]
    {
        get { return GetField(key); }
    }

    public JSONObject GetField(string key)
    {
        if (type == Type.OBJECT)
        {
            int index = keys.IndexOf(key);
            if (index >= 0)
            {
                return list[index];
            }
        }
        return null;
    }

    public bool HasField(string key)
    {
        return type == Type.OBJECT && keys.Contains(key);
    }

    public void AddField(string key, string value)
    {
        AddField(key, StringObject(value));
    }

    public void AddField(string key, int value)
    {
        AddField(key, Number(value));
    }

    public void AddField(string key, long value)
    {
        AddField(key, Number(value));
    }

    public void AddField(string key, float value)
    {
        AddField(key, Number(value));
    }

    public void AddField(string key, bool value)
    {
        JSONObject json = new JSONObject(Type.BOOL);
        json.b = value;
        AddField(key, json);
    }

    public void AddField(string key, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            List<JSONObject> items = list ?? new List<JSONObject>();
            keys = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                keys.Add(i.ToString(CultureInfo.InvariantCulture));
            }
            list = items;
            type = Type.OBJECT;
        }
        keys.Add(key);
        // JSONObject ignores a null value and adds no key; this stub adds the key with a
        // NULL-typed object, so the output gains "key":null.
        list.Add(value ?? new JSONObject());
    }

    public void Add(JSONObject value)
    {
        // JSONObject turns anything that is not an array, an object included, into an array here
        // and ignores a null value; this stub keeps an object as an object and appends the value,
        // null included, to its list without adding a key.
        if (type != Type.ARRAY && type != Type.OBJECT)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        list.Add(value);
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        Write(builder);
        return builder.ToString();
    }

    private void Write(StringBuilder builder)
    {
        switch (type)
        {
            case Type.STRING:
                builder.Append(JsonSerializer.Serialize(str ?? ""));
                break;
            case Type.NUMBER:
                builder.Append(m_number == System.Math.Floor(m_number) && System.Math.Abs(m_number) < 1e15
                    ? ((long)m_number).ToString(CultureInfo.InvariantCulture)
                    : m_number.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                builder.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    builder.Append(JsonSerializer.Serialize(keys[i])).Append(':');
                    list[i].Write(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    list[i].Write(builder);
                }
                builder.Append(']');
                break;
            default:
                builder.Append("null");
                break;
        }
    }
}
