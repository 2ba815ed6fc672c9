/*
 * Process-wide values: two base address strings, two key strings, the app's persistent data path
 * read at type initialization, an empty token, and screen size fields that start at 0.
 */
using UnityEngine;

public class Global {
    public const string server = "http://api.app.example:8091/";
    public const string resourceUrl = "https://files.app.example/server/";

    public const string fileKey = "REPLACE_FILE_KEY";
    public const string StringKey = "REPL_KEY";

    public static string thisFile = Application.persistentDataPath;

    // 令牌
    public static string token = "";

    // 屏幕宽高
    public static float screenWidth = 0;
    public static float screenHeight = 0;
}
