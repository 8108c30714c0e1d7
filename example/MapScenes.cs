/// <summary>The level map scenes, Map2 and Map (MapParallax), and their prefabs.</summary>
public static class MapScenes
{
    public static void RegisterPrefabs() { }
    public static void BuildMap2() { }
    public static void BuildMap() { }
}
