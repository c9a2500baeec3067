using System.Collections;
using Newtonsoft.Json.Linq;

/// <summary>
/// Turns Facebook's JSON into the Hashtable (objects), ArrayList (arrays), strings and plain values that
/// the Facebook handlers read.
/// </summary>
public static class FBJsonSerializer
{
    public static object Decode(string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        return toObject(JToken.Parse(json));
    }

    private static object toObject(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Hashtable table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties())
                    table[property.Name] = toObject(property.Value);
                return table;
            case JTokenType.Array:
                ArrayList list = new ArrayList();
                foreach (JToken item in token)
                    list.Add(toObject(item));
                return list;
            default:
                return ((JValue)token).Value;
        }
    }
}
