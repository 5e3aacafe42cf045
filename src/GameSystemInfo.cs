using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Settings of this device and its total run time, saved apart from the player under
/// "GameSystemInfo" and loaded on first use.
/// </summary>
public class GameSystemInfo
{
    const string SAVE_KEY = "GameSystemInfo";

    [JsonProperty] string locale = Defines.ENGLISH;
    [JsonProperty] bool soundEnabled = true;
    [JsonProperty] bool musicEnabled = true;
    /// <summary>
    /// Seconds.
    /// </summary>
    [JsonProperty] double totalPlayedTime = 0;

    private GameSystemInfo()
    {
        JsonConvert.PopulateObject(DataSaver.instance.Load(SAVE_KEY), this);
    }

    static GameSystemInfo _instance = new GameSystemInfo();

    public static GameSystemInfo instance
    {
        get
        {
            return _instance;
        }
    }

    public void Save()
    {
        DataSaver.instance.Save(SAVE_KEY, this);
    }

    /// <summary>
    /// "English", "Korean" or "Japanese" (Defines.ENGLISH, KOREAN, JAPANESE).
    /// </summary>
    public string GetLocale()
    {
        return locale;
    }

    public void SetLocale(string locale)
    {
        this.locale = locale;
    }

    public bool IsLocale(string locale)
    {
        return this.locale == locale;
    }

    public bool IsSoundEnabled()
    {
        return soundEnabled;
    }

    public void SetSoundEnable(bool enabled)
    {
        soundEnabled = enabled;
    }

    public bool IsMusicEnabled()
    {
        return musicEnabled;
    }

    public void SetMusicEnable(bool enabled)
    {
        musicEnabled = enabled;
    }

    /// <summary>
    /// Everyplay records and shares videos on phones only; elsewhere the game shows its message
    /// popup instead.
    /// </summary>
    public bool IsEveryplayEnabled()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
    }

    /// <summary>
    /// Called once a frame.
    /// </summary>
    public void UpdateTotalApplicationRuntime()
    {
        totalPlayedTime += Time.deltaTime;
    }

    /// <summary>
    /// Seconds.
    /// </summary>
    public double GetTotalPlayedTime()
    {
        return totalPlayedTime;
    }
}
