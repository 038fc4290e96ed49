using System.IO;
using UnityEngine;

/// <summary>
/// Reads a JSON data file shipped with the game in its Resources folder.
/// </summary>
public static class JsonFileReader
{
    /// <summary>
    /// The path is given with its extension ("achievements.json"); Resources.Load takes it
    /// without. Returns null when there is no such file.
    /// </summary>
    public static string LoadJsonAsResource(string path)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(Path.ChangeExtension(path, null));
        return textAsset != null ? textAsset.text : null;
    }
}
