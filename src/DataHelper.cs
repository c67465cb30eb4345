/*
 * Thin wrappers that read config text from Resources/Data and keep saved ints and strings in
 * PlayerPrefs. Each Save writes to disk at once through PlayerPrefs.Save.
 */
using UnityEngine;

/// <summary>
/// 数据读写：配置文件在 Resources/Data，存档在 PlayerPrefs
/// </summary>
public class DataHelper
{
    public static string ReadFile(string name)
    {
        // Resources.Load returns null for an asset that does not exist, so reading .text then
        // throws.
        return Resources.Load<TextAsset>("Data/" + name).text;
    }

    public static int LoadInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static string LoadString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}
