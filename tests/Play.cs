using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Plays the GameMain scene through the example host, as a person typing commands would.</summary>
public static class Play
{
    public static Stage BuiltStage => Host.Find("stage").GetComponent<Stage>();
    public static StageShape Shape => BuiltStage.GetShapes()[BuiltStage.GetCurrentIndex()];
    public static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
    public static bool Active(string path) => Host.Find(path).activeInHierarchy;

    public static void Ball(this Host h, Vector3 p) => h.Execute(FormattableString.Invariant($"ball {p.x} {p.y} {p.z}"));
    public static string Frames(this Host h, int n = 1) => h.Execute("frames " + n);

    /// <summary>A save folder whose file holds the given level.</summary>
    public static string SavedAt(int level)
    {
        Fresh.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        UserDataUtil.Load();
        UserDataUtil.SetCurrentLevel(level);
        UserDataUtil.Save();
        return dir;
    }

    /// <summary>Loads GameMain, runs its first frame and taps start.</summary>
    public static Host Start(string dataDir = null)
    {
        var h = Scene.Load("GameMain", dataDir);
        h.Frames();
        h.Execute("click Canvas/Hud/SafeArea/btnStart");
        h.Frames();
        return h;
    }

    /// <summary>The ball touches the current shape's goal, falls and lands on the next one (or clears the last).</summary>
    public static void PassShape(this Host h) => h.PassShape(() => Shape, () => BuiltStage.DetectedTouchingGoal());

    public static void PassShape(this Host h, Func<StageShape> current, Func<bool> atGoal)
    {
        var goal = current().transform.Find("container/Goal");
        h.Ball(goal.position);
        h.Execute("contact " + Host.PathOf(goal));
        h.Frames();
        if (atGoal()) return;
        h.Ball(goal.position + new Vector3(0, -12.5f, 2));
        h.Frames();
        h.Ball(current().transform.position + new Vector3(0, 0.5f, 0));
        h.Frames();
    }

    /// <summary>Passes every shape and waits out the result screen's presentation.</summary>
    public static void ClearLevel(this Host h)
    {
        while (!BuiltStage.DetectedTouchingGoal()) h.PassShape();
        h.Frames(60);
    }

    /// <summary>The ball drops far below the current shape; the result screen offers continue for 3 s.</summary>
    public static void Die(this Host h)
    {
        h.Ball(Shape.transform.position + new Vector3(0, -30, 0));
        h.Frames(60);
    }

    public static void DieAndWaitOutContinue(this Host h)
    {
        h.Die();
        h.Frames(190);
    }
}
