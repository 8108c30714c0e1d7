using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Puts the engine stand-in, the SDK stand-in and the game's statics back to a fresh start.</summary>
public static class Fresh
{
    public static void Reset()
    {
        Engine.Reset();
        DalmevanSauce.Reset();
        UserDataUtil.ResetAll();
        SetStatic(typeof(UserDataUtil), "isLoaded", false);
        SetStatic(typeof(UserDataUtil), "s_TempLevelData", null);
        SetStatic(typeof(UserDataUtil), "s_TempCrystalNum", 0);
        SetStatic(typeof(HapticManager), "_instance", null);
        SetStatic(typeof(SingletonObject), "s_Instance", null);
        StageBuilder.ClearCache();
        GameMain.Instance = null;
        GameMain.s_Level = 0;
    }

    public static void SetStatic(System.Type type, string field, object value) =>
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
}

/// <summary>A fresh game in the example host's scene, with a save folder of its own.</summary>
public static class Scene
{
    public static Host Load(string name, string dataDir = null)
    {
        Fresh.Reset();
        dataDir ??= System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Host.Setup(dataDir);
        Engine.LoadScene(name);
        return new Host();
    }
}
