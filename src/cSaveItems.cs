using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CydaZo
{
    /// <summary>
    /// One JSON object of the save format. Values are read back with a default for a missing key;
    /// child objects hold nested records. Non-finite doubles are stored as the strings "NaN",
    /// "Infinity" and "-Infinity".
    /// </summary>
    public class cSaveItems
    {
        private readonly JsonObject Items;

        public cSaveItems()
        {
            Items = new JsonObject();
        }

        private cSaveItems(JsonObject items)
        {
            Items = items;
        }

        public static cSaveItems Load(string fileName)
        {
            return new cSaveItems((JsonObject)JsonNode.Parse(File.ReadAllText(fileName)));
        }

        public void Save(string fileName)
        {
            File.WriteAllText(fileName, Items.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// The value of key as text (numbers as written in the JSON), or null when the key is
        /// missing or holds no number or string.
        /// </summary>
        private string Text(string key)
        {
            if (!(Items.TryGetPropertyValue(key, out JsonNode node) && node is JsonValue value))
                return null;
            switch (value.GetValueKind())
            {
                case JsonValueKind.Number: return value.ToJsonString();
                case JsonValueKind.String: return value.GetValue<string>();
                default: return null;
            }
        }

        public double GetValue(string key, double value)
        {
            return double.TryParse(Text(key), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : value;
        }

        /// <summary>
        /// Also reads a saved double, rounded to the nearest whole number.
        /// </summary>
        public int GetValue(string key, int value)
        {
            return (int)GetValue(key, (long)value);
        }

        public long GetValue(string key, long value)
        {
            string text = Text(key);
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
                return number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && !double.IsNaN(d) && !double.IsInfinity(d))
                return (long)Math.Round(d);
            return value;
        }

        public bool GetValue(string key, bool value)
        {
            if (Items.TryGetPropertyValue(key, out JsonNode node) && node is JsonValue v)
            {
                JsonValueKind kind = v.GetValueKind();
                if (kind == JsonValueKind.True || kind == JsonValueKind.False)
                    return kind == JsonValueKind.True;
            }
            return value;
        }

        public string GetValue(string key, string value)
        {
            return Text(key) ?? value;
        }

        /// <summary>
        /// Enums are saved by name; the caller parses the returned name.
        /// </summary>
        public string GetEnumValue(string key, string value)
        {
            return GetValue(key, value);
        }

        public void AddEnumValue(string key, string value)
        {
            AddValue(key, value);
        }

        public void AddValue(string key, double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                Items[key] = double.IsNaN(value) ? "NaN" : value > 0 ? "Infinity" : "-Infinity";
                return;
            }
            // The shortest text that reads back to the same double ("R" can miss on .NET Framework).
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            if (double.Parse(text, CultureInfo.InvariantCulture) != value)
                text = value.ToString("G17", CultureInfo.InvariantCulture);
            Items[key] = JsonNode.Parse(text);
        }

        public void AddValue(string key, int value)
        {
            Items[key] = value;
        }

        public void AddValue(string key, long value)
        {
            Items[key] = value;
        }

        public void AddValue(string key, bool value)
        {
            Items[key] = value;
        }

        public void AddValue(string key, string value)
        {
            Items[key] = value;
        }

        /// <summary>
        /// The child object saved under key, or null when there is none.
        /// </summary>
        public cSaveItems GetObjectItems(string key)
        {
            if (Items.TryGetPropertyValue(key, out JsonNode node) && node is JsonObject child)
                return new cSaveItems(child);
            return null;
        }

        /// <summary>
        /// Stores a new empty child object under key and returns it for the caller to fill.
        /// </summary>
        public cSaveItems AddObject(string key)
        {
            JsonObject child = new JsonObject();
            Items[key] = child;
            return new cSaveItems(child);
        }
    }
}
