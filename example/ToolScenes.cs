using System.IO;
using UnityEngine;
using static Build;

/// <summary>The preview capture scenes (PlayerScreenshot, EnvironmentScreenshot) and the Stage/LevelNN prefabs.</summary>
public static class ToolScenes
{
    /// <summary>Stage/Level01 to Level03: a container of renderers in the Normal materials that GameUtils.CreateStage swaps.</summary>
    public static void RegisterPrefabs() => Engine.Build(() =>
    {
        for (int i = 1; i <= 3; i++)
        {
            var stage = Obj($"Level{i:D2}", null);
            var container = Obj("container", stage.transform);
            Renderer("Road", container.transform, "NormalSimple");
            Renderer("Block", container.transform, "NormalObject");
            Renderer("Floor", container.transform, "NormalFlat");
            Renderer("Wall", container.transform, "Normal");
            Resources.Register($"Stage/Level{i:D2}", stage);
        }
    });

    /// <summary>A camera with the capture script and the four balls it shows, one at a time.</summary>
    public static void BuildPlayerScreenshot()
    {
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "UI", "Ball"));
        var camera = Obj("Main Camera", null, typeof(Camera), typeof(DebugPlayerScreenshot)).At(0, 0.4f, -3);
        camera.tag = "MainCamera";
        var shot = camera.GetComponent<DebugPlayerScreenshot>();
        for (int i = 1; i <= 4; i++)
        {
            var player = Obj("Player" + i, null).At(0, 0.4f, 0);
            player.AddComponent<MeshRenderer>().material = new Material("Ball");
            shot.Set("player" + i, player);
        }
    }

    /// <summary>
    /// A camera with the capture script, a stage shape and one background per environment, in the
    /// order of the Environment rows (items 1, 3, 2, 4, 5, 6); environment 1 is the skybox (null).
    /// </summary>
    public static void BuildEnvironmentScreenshot()
    {
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "UI", "Environment"));
        var camera = Obj("Main Camera", null, typeof(Camera), typeof(Skybox), typeof(DebugEnvironmentScreenshot)).At(0, 3, -6);
        camera.tag = "MainCamera";

        var shape = Obj("StageShape", null, typeof(StageShape));
        var container = Obj("container", shape.transform);
        Trigger(Obj("Goal", container.transform, typeof(Goal)).At(0, -1, 10));
        Obj("GoalBottom", container.transform).At(0, -1.2f, 11);
        Obj("FlagPosition", container.transform, typeof(FlagPosition)).At(0, -1, 11);
        Renderer("Body", container.transform, "BaseGradientLow", "BaseFlat");

        var envs = new GameObject[6];
        int[] items = { 1, 3, 2, 4, 5, 6 };
        for (int i = 1; i < items.Length; i++) envs[i] = Renderer("Environment" + items[i], null, "Environment" + items[i]).gameObject;

        camera.GetComponent<DebugEnvironmentScreenshot>()
            .Set("m_Shape", shape.GetComponent<StageShape>())
            .Set("m_Envs", envs)
            .Set("m_SkyboxMaterial", new Material("Skybox"));
    }
}
