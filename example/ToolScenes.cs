/// <summary>The preview capture scenes (PlayerScreenshot, EnvironmentScreenshot) and the Stage/LevelNN prefabs.</summary>
public static class ToolScenes
{
    public static void RegisterPrefabs() { }
    public static void BuildPlayerScreenshot() { }
    public static void BuildEnvironmentScreenshot() { }
}
