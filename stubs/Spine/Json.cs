// Stand-in for Spine.Json: reads JSON text with System.Text.Json into plain objects. An object
// gives a Dictionary<string, object>, an array a List<object>, a number a double, then string,
// bool and null. Trailing commas are accepted (the game's own save writes them); text that is not
// JSON (an empty save, for one) gives null, as Spine's reader does.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Spine
{
    public static class Json
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true };

        public static object Deserialize(TextReader text)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text.ReadToEnd(), Options))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = ToObject(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
