using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Texts by key in the current locale, read from DB/localizationJson, which holds one table of
/// key and text per locale.
/// </summary>
public class LocalizationManager
{
    Dictionary<string, Dictionary<string, string>> tables;

    private LocalizationManager()
    {
        string json = FileIOController.instance.LoadText("DB/localizationJson");
        tables = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);
    }

    static LocalizationManager _instance = new LocalizationManager();

    public static LocalizationManager instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// An unknown key gives an empty string.
    /// </summary>
    public string GetValue(string key)
    {
        string value;
        if (tables[GameSystemInfo.instance.GetLocale()].TryGetValue(key, out value))
            return value;
        return string.Empty;
    }
}
