/*
 * Runs the game in a console. Setup fixes the save paths and screen size and registers every
 * prefab set and scene builder; Main then loads a scene and reads commands line by line. Execute
 * turns each command into engine input, such as frames, clicks, text entry, dropdown choices,
 * touches, keys, ball moves and trigger contacts, or into a text dump of the scene. It then
 * appends and clears the Android and SDK call logs. Find and PathOf share one path grammar, so
 * paths printed by show can be fed back to click or type. A failing command prints an error and
 * the loop carries on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The example host: does the engine's host part. It registers the prefabs, builds the scenes, runs
/// frames and feeds what a device and the physics engine would report, one command a line.
/// </summary>
public class Host
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Screen 640x1136, the save folder, the prefabs and the scene builders.</summary>
    public static void Setup(string dataDir)
    {
        // The folder is created before it becomes persistentDataPath, so saves have somewhere to
        // go.
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        Application.dataPath = Path.Combine(dataDir, "Assets");
        Screen.width = 640;
        Screen.height = 1136;
        // Prefabs are registered before any scene loads, because GameMainScene.Build loads a
        // skybox from Resources.
        Prefabs.Register();
        MapScenes.RegisterPrefabs();
        ToolScenes.RegisterPrefabs();
        Engine.RegisterScene("GameMain", GameMainScene.Build);
        Engine.RegisterScene("Map2", MapScenes.BuildMap2);
        Engine.RegisterScene("Map", MapScenes.BuildMap);
        Engine.RegisterScene("PlayerScreenshot", ToolScenes.BuildPlayerScreenshot);
        Engine.RegisterScene("EnvironmentScreenshot", ToolScenes.BuildEnvironmentScreenshot);
    }

    public static void Main(string[] args)
    {
        string scene = "GameMain", data = "save";
        // Any argument other than --data and its value becomes the scene name, and the last one
        // wins: "Map --data tmp" loads Map with saves in tmp. A trailing --data with no value is
        // taken as the scene name.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else scene = args[i];
        }
        Setup(data);
        Engine.LoadScene(scene);
        var host = new Host();
        Console.WriteLine("Scene " + scene + " loaded. Commands: frames N, click PATH, type PATH TEXT, choose PATH N, touch PHASE X Y, key escape, ball X Y Z, contact PATH, show [PATH].");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped so that words[0] always exists in Execute.
            if (line.Trim().Length == 0) continue;
            try { Console.Write(host.Execute(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    /// <summary>Runs one command; returns what it prints, then the Android and SDK calls since the last one.</summary>
    public string Execute(string line)
    {
        // RemoveEmptyEntries tolerates repeated spaces. A missing argument throws
        // IndexOutOfRangeException, which Main prints.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var output = new StringBuilder();
        switch (words[0])
        {
            case "frames":
                int n = int.Parse(words[1]);
                for (int i = 0; i < n; i++) Engine.Frame();
                break;
            case "click":
                var target = Find(words[1]);
                // Click refuses hidden objects; Find has already preferred an active match.
                if (!target.activeInHierarchy) throw new InvalidOperationException(words[1] + " is not shown");
                var button = target.GetComponent<Button>();
                // A Button takes precedence. Without one, each IPointerClickHandler on the object
                // gets its own event.
                if (button != null) button.onClick.Invoke();
                else foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(null));
                break;
            case "type":
                // The words after the path are rejoined with single spaces, so repeated spaces
                // inside the typed text collapse to one.
                Find(words[1]).GetComponent<InputField>().EndEdit(string.Join(" ", words.Skip(2)));
                break;
            case "choose":
                // The value is the zero-based option index.
                Find(words[1]).GetComponent<Dropdown>().value = int.Parse(words[2]);
                break;
            case "touch":
                // The phase name matches case-insensitively; an unknown name makes First throw.
                var phase = Enum.GetValues<TouchPhase>().First(p => p.ToString().Equals(words[1], StringComparison.OrdinalIgnoreCase));
                Input.AddTouch(phase, new Vector2(F(words[2]), F(words[3])));
                break;
            case "key":
                // Escape is matched by its exact word; any other key is parsed case-insensitively
                // from the KeyCode names.
                Input.PressKey(words[1] == "escape" ? KeyCode.Escape : Enum.Parse<KeyCode>(words[1], true));
                break;
            case "ball":
                Ball().transform.position = new Vector3(F(words[1]), F(words[2]), F(words[3]));
                break;
            case "contact":
                var ballCollider = Ball().GetComponent<Collider>();
                // ToArray takes the component list before any message is sent. Every component on
                // the target then receives OnTriggerEnter with the ball's collider.
                foreach (var c in Find(words[1]).GetComponents<Component>().ToArray()) Engine.Send(c, "OnTriggerEnter", ballCollider);
                break;
            case "show":
                if (words.Length > 1) ShowObject(Find(words[1]), output);
                else ShowScene(output);
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
        // The logs are printed after the command's own output and then cleared, so each command
        // reports only the calls made since the previous one.
        foreach (var call in AndroidJavaObject.Calls) output.AppendLine("activity: " + call);
        foreach (var call in DalmevanSauce.Calls) output.AppendLine("sdk: " + call);
        AndroidJavaObject.Calls.Clear();
        DalmevanSauce.Calls.Clear();
        return output.ToString();
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, Inv);

    /// <summary>
    /// Only root objects are searched, and the first active one tagged Player is the ball.
    /// </summary>
    public static GameObject Ball() =>
        Engine.Roots.FirstOrDefault(g => g.CompareTag("Player") && g.activeInHierarchy) ?? throw new InvalidOperationException("no ball");

    /// <summary>Names from a scene root down, joined by '/'; the first active match wins.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Split('/');
        var matches = new List<GameObject>();
        // Walk descends only while each level's name matches its part of the path. A match of full
        // length is collected, so one path can match under several roots.
        void Walk(Transform t, int depth)
        {
            if (!Matches(t, parts[depth])) return;
            if (depth == parts.Length - 1) { matches.Add(t.gameObject); return; }
            foreach (Transform c in t) Walk(c, depth + 1);
        }
        foreach (var root in Engine.Roots) Walk(root.transform, 0);
        // An active match wins, then the first inactive one; with no match at all, the call
        // throws.
        return matches.FirstOrDefault(g => g.activeInHierarchy) ?? matches.FirstOrDefault()
            ?? throw new ArgumentException("nothing at " + path);
    }

    /// <summary>A step "NAME#N" takes the N-th of the siblings named NAME.</summary>
    static bool Matches(Transform t, string part)
    {
        // Only a number after the last '#' counts as an index, so "A#b" is compared as a whole
        // name. The index is 1-based among same-named siblings: "Item#2" is the second child named
        // Item.
        var hash = part.LastIndexOf('#');
        if (hash < 0 || !int.TryParse(part[(hash + 1)..], out var n)) return t.name == part;
        return t.name == part[..hash] && SameName(t).IndexOf(t) + 1 == n;
    }

    /// <summary>
    /// A root has no parent and counts alone, so "Name#1" matches every root with that name.
    /// </summary>
    static List<Transform> SameName(Transform t) =>
        t.parent == null ? new List<Transform> { t } : t.parent.Cast<Transform>().Where(s => s.name == t.name).ToList();

    public static string PathOf(Transform t)
    {
        var same = SameName(t);
        // The suffix is added only when siblings share the name, so a printed path resolves back
        // to the same object through Matches.
        var step = same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name;
        return t.parent == null ? step : PathOf(t.parent) + "/" + step;
    }

    /// <summary>
    /// Prints at most two decimals, with invariant culture: 1.005 prints as "1" or "1.01" depending
    /// on rounding, and 0.5 prints as "0.5".
    /// </summary>
    static string V(Vector3 v) => string.Format(Inv, "{0:0.##} {1:0.##} {2:0.##}", v.x, v.y, v.z);

    static void ShowScene(StringBuilder o)
    {
        o.AppendLine("scene " + Engine.ActiveScene);
        var all = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Component>()).ToList();
        // Only enabled texts that are not empty are listed.
        foreach (var t in all.OfType<Text>().Where(t => t.enabled && t.text.Length > 0)) o.AppendLine(PathOf(t.transform) + ": " + t.text);
        foreach (var b in all.OfType<Button>()) o.AppendLine(PathOf(b.transform) + " [button]");
        // Distinct lists an object once even when it has several click handlers.
        foreach (var go in all.OfType<IPointerClickHandler>().Select(c => ((Component)c).gameObject).Distinct()) o.AppendLine(PathOf(go.transform) + " [click]");
        foreach (var c in all.OfType<Collider>().Where(c => c.isTrigger)) o.AppendLine(PathOf(c.transform) + " [trigger] at " + V(c.transform.position));
        // Unlike Ball(), this lookup does not require the ball to be active.
        var ball = Engine.Roots.FirstOrDefault(g => g.CompareTag("Player"));
        if (ball != null) o.AppendLine("ball at " + V(ball.transform.position));
    }

    static void ShowObject(GameObject go, StringBuilder o)
    {
        o.AppendLine($"{PathOf(go.transform)}: active {go.activeInHierarchy}, position {V(go.transform.position)}, rotation {V(go.transform.eulerAngles)}");
        var text = go.GetComponent<Text>();
        // Alpha is printed with at most two decimals, using the invariant culture.
        if (text != null) o.AppendLine($"text \"{text.text}\" enabled {text.enabled} alpha {text.color.a.ToString("0.##", Inv)}");
        var image = go.GetComponent<Image>();
        if (image != null) o.AppendLine($"image enabled {image.enabled} fill {image.fillAmount.ToString("0.##", Inv)} sprite {(image.sprite != null ? image.sprite.name : "none")}");
    }
}
