using System.IO;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Saves records as JSON files named by key (key + ".json") under Application.persistentDataPath.
/// The "Init" record holds the player and the stage list, and answers the local Init request.
/// </summary>
public class DataSaver
{
    private DataSaver()
    {
    }

    static DataSaver _instance = new DataSaver();

    public static DataSaver instance
    {
        get
        {
            return _instance;
        }
    }

    string GetPath(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".json");
    }

    /// <summary>
    /// A string is written as it is, anything else as its JSON.
    /// </summary>
    public void Save(string key, object value)
    {
        string text = value as string ?? JsonConvert.SerializeObject(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GetPath(key), text);
    }

    /// <summary>
    /// A key never saved gives "{}", an empty record, so a new player loads the defaults.
    /// </summary>
    public string Load(string key)
    {
        string path = GetPath(key);
        if (File.Exists(path))
            return File.ReadAllText(path);
        return "{}";
    }

    public void SaveUserData()
    {
        InitRecvPacket init = new InitRecvPacket();
        init.me = Me.instance;
        init.stage_list = GameInfo.instance.GetStageList();
        Save(Protocol.Init, init);
    }

    /// <summary>
    /// Erases the player's progress and saves the empty record. The id is kept: it names this
    /// device on the ranking server, whose ranks are cleared by their own request.
    /// </summary>
    public void ResetUserData()
    {
        string id = Me.instance.id;
        Me.instance.Load(new SimpleUserInfo());
        Me.instance.id = id;
        GameInfo.instance.Reset();
        SaveUserData();
    }
}
