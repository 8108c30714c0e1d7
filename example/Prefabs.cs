/*
 * Registers the gameplay prefabs under Resources paths, all inside one Engine.Build call. These
 * are four player balls, two particle effects, a goal light with a beam child, one stage shape per
 * Shapes entry, a flag, a crystal, 31 skybox materials and the achievement cell. Stage shapes
 * share one layout: a container holding a Goal trigger, marker objects placed relative to the goal
 * point, crystal spots and a body renderer.
 */
using UnityEngine;
using UnityEngine.UI;
using VLB;
using static Build;

/// <summary>The prefabs the game loads from Resources, each the plainest object its scripts need.</summary>
public static class Prefabs
{
    /// <summary>Shape name, goal point, crystal spots and the materials of its body.</summary>
    static readonly (string name, Vector3 goal, Vector3[] crystals, string[] materials)[] Shapes =
    {
        ("Shape_Straight", new Vector3(0, -1, 10), new[] { new Vector3(0, 0.5f, 5), new Vector3(1, 0.5f, 7) }, new[] { "BaseGradientLow", "BaseFlat" }),
        ("Shape_Curve", new Vector3(5, -1, 8), new[] { new Vector3(2, 0.5f, 4) }, new[] { "BaseGradientLow", "BaseMover" }),
        ("Shape_Steps", new Vector3(0, -3, 9), new[] { new Vector3(0, -1, 4) }, new[] { "BaseGradientLowNoShadow", "BaseFlatNoShadow" }),
        ("Shape_Zigzag", new Vector3(-4, -2, 9), new[] { new Vector3(-2, -0.5f, 4) }, new[] { "DebugRoad", "BaseFlat" }),
    };

    public static void Register() => Engine.Build(() =>
    {
        // The four players differ only in name and path. Each sits 0.4 up and is tagged Player,
        // which is how Host.Ball and show find it.
        for (int i = 1; i <= 4; i++)
        {
            var player = Obj("PlayerPrefs" + i, null, typeof(Rigidbody), typeof(SphereCollider), typeof(PlayerControl)).At(0, 0.4f, 0);
            player.tag = "Player";
            player.AddComponent<MeshRenderer>().material = new Material("Ball");
            Resources.Register("Player/PlayerPrefs" + i, player);
        }

        Resources.Register("FX/GoalParticle", Obj("GoalParticle", null, typeof(ParticleSystem)));
        Resources.Register("FX/CrystalParticle", Obj("CrystalParticle", null, typeof(ParticleSystem)));

        var light = Obj("GoalLight", null, typeof(GoalLight));
        Obj("Beam", light.transform, typeof(VolumetricLightBeam));
        Resources.Register("FX/GoalLight", light);

        // For Shape_Straight the goal is (0, -1, 10), so GoalBottom lands at (0, -1.2, 11) and
        // FlagPosition at (0, -1, 11), followed by one CrystalPosition per spot.
        foreach (var (name, goal, crystals, materials) in Shapes)
        {
            var shape = Obj(name, null, typeof(StageShape));
            var container = Obj("container", shape.transform);
            // At returns the object, so Trigger can add the trigger collider to that same Goal.
            Trigger(Obj("Goal", container.transform, typeof(Goal)).At(goal.x, goal.y, goal.z));
            Obj("GoalBottom", container.transform).At(goal.x, goal.y - 0.2f, goal.z + 1);
            Obj("FlagPosition", container.transform, typeof(FlagPosition)).At(goal.x, goal.y, goal.z + 1);
            foreach (var c in crystals) Obj("CrystalPosition", container.transform, typeof(CrystalPosition)).At(c.x, c.y, c.z);
            Renderer("Body", container.transform, materials);
            Resources.Register("Shape/" + name, shape);
        }

        var flag = Obj("Shape_Flag", null);
        Renderer("Pole", flag.transform, "BaseFlag");
        Resources.Register("Shape/Shape_Flag", flag);

        var crystal = Obj("Crystal_diamond", null, typeof(Crystal));
        // The crystal's trigger sits on its root, beside the Crystal script, while its renderer is
        // a child.
        Trigger(crystal);
        Renderer("Body", crystal.transform, "Crystal");
        Resources.Register("Crystal/Crystal_diamond", crystal);

        // The skyboxes blend from the theme colour at the bottom to white at the top.
        for (int i = 0; i <= 30; i++)
        {
            // Makes 31 materials, Pattern0 to Pattern30; GameMainScene loads Pattern0's skybox
            // when it builds.
            var sky = new Material("Skybox");
            sky.SetColor("_Color1", Constant.GetColor("Pattern" + i));
            sky.SetColor("_Color2", Color.white);
            Resources.Register("Material/Pattern" + i + "/Skybox", sky);
        }

        // AchievementCell's four image fields are each filled with a child of the matching name.
        var cell = Ui("AchievementCell", null, typeof(AchievementCell));
        cell.GetComponent<AchievementCell>()
            .Set("m_Bg", Image("Bg", cell.transform))
            .Set("m_Skin", Image("Skin", cell.transform))
            .Set("m_Cover", Image("Cover", cell.transform))
            .Set("m_Check", Image("Check", cell.transform));
        Resources.Register("UI/AchievementCell", cell);
    });
}
