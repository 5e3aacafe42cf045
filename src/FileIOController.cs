using UnityEngine;

/// <summary>
/// Reads the game's text assets from Resources.
/// </summary>
public class FileIOController
{
    private FileIOController()
    {
    }

    static FileIOController _instance = new FileIOController();

    public static FileIOController instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// path is relative to Resources and has no extension, e.g. "DB/expJson".
    /// </summary>
    public string LoadText(string path)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(path);
        return textAsset.text;
    }
}
