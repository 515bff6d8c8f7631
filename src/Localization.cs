using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts, by sheet and key, read from the "Localization" resource once initialized. A key without
/// an entry shows as "sheet/key".
/// </summary>
public class Localization : MonoBehaviour
{
    private static Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

    public static bool FinishedLoading { get; private set; }

    public void Initialize()
    {
        var table = Resources.Load<TextAsset>("Localization");
        if (table != null)
        {
            sheets = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(table.text);
        }

        FinishedLoading = true;
    }

    public static string Get(string sheet, string key)
    {
        string text;
        return TryGet(sheet, key, out text) ? text : sheet + "/" + key;
    }

    public static bool TryGet(string sheet, string key, out string text)
    {
        Dictionary<string, string> entries;
        text = null;
        return sheets.TryGetValue(sheet, out entries) && entries.TryGetValue(key, out text);
    }
}
