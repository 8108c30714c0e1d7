/*
 * Builds the two level-map scenes and registers the prefabs they instantiate. RegisterPrefabs runs
 * inside Engine.Build and stores each object under a Resources path. The scene builders create a
 * canvas, a scroll view and the map script, then fill that script's private fields through Set.
 * Map2 uses background, map and grid views plus a colour list, while Map (MapParallax) puts three
 * decorative layers under the canvas before the scroll and binds a listener to the scroll's value
 * changes. MarkerName renames each grid marker at Start from its level field, so Host commands can
 * address markers by level.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The level map scenes, Map2 and Map (MapParallax), and their prefabs.</summary>
public static class MapScenes
{
    public static void RegisterPrefabs() => Engine.Build(() =>
    {
        Resources.Register("Map2/Prefab/Bg", Ui("Bg", null, typeof(Image)));
        Resources.Register("Map2/Prefab/Map", Ui("Map", null, typeof(Image)));
        // Ten spots climbing one 511-high map in a zigzag, shifted along by the map's number.
        for (int n = 1; n <= 14; n++)
        {
            // Each map number gets its own position prefab, holding ten spot rects.
            var position = Ui("Map" + n, null);
            // Spot k sits at x = 180 - 120·|(k+n)%6 - 3| and y = 30 + 50k. For n = 1 and k = 0:
            // 1%6 = 1, |1 - 3| = 2, so x = -60 and y = 30. For k = 2 the term is 0, so x = 180.
            // Across the spots x stays between -180 and 180, and y runs from 30 to 480.
            for (int k = 0; k < 10; k++)
                Rect("Spot" + (k + 1), position.transform).anchoredPosition = new Vector2(180 - 120 * System.Math.Abs((k + n) % 6 - 3), 30 + 50 * k);
            Resources.Register("Map2/Prefab/Position/Map" + n, position);
        }
        // Grid and GridBoss differ only in the Crown image that the boss version adds.
        Resources.Register("Map2/Prefab/Grid", Map2Grid("Grid", false));
        Resources.Register("Map2/Prefab/GridBoss", Map2Grid("GridBoss", true));

        Resources.Register("Map/UI/Grid", MapGrid("Grid", false));
        Resources.Register("Map/UI/GridBoss", MapGrid("GridBoss", true));
        Resources.Register("Map/UI/Border", Ui("Border", null, typeof(Image)));
    });

    static GameObject Map2Grid(string name, bool boss)
    {
        // MarkerName sits on the same object as Map2Grid so that its Start can read the grid's
        // level.
        var go = Ui(name, null, typeof(Image), typeof(MarkerName));
        var grid = go.AddComponent<Map2Grid>();
        // The Button is added after Map2Grid so its click can bind grid.OnGridClick.
        go.AddComponent<Button>().onClick.AddPersistentListener(grid.OnGridClick);
        if (boss) Image("Crown", go.transform);
        return go;
    }

    static GameObject MapGrid(string name, bool boss)
    {
        var go = Ui(name, null, typeof(Animator), typeof(MarkerName));
        var grid = go.AddComponent<MapGrid>();
        go.AddComponent<Button>().onClick.AddPersistentListener(grid.OnGridClick);
        if (boss) Image("Crown", go.transform);
        // Each field's child is named by capitalising the field's first letter; crystalFull, for
        // example, gets a child named CrystalFull.
        foreach (var field in new[] { "bgOpen", "bgClose", "bgLeast", "now", "crystal", "crystalFull", "crystalClose" })
            grid.Set(field, Image(char.ToUpper(field[0]) + field.Substring(1), go.transform));
        grid.Set("levelText", Text("LevelText", go.transform)).Set("crystalText", Text("CrystalText", go.transform));
        return go;
    }

    public static void BuildMap2()
    {
        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        var (scroll, content) = Scroll(canvas);
        var map = Obj("Map2", null).AddComponent<Map2>();
        // The scrollContent, view and dialog fields all hang off the one scroll content and canvas
        // built above; colors gets three entries.
        map.Set("scrollContent", content)
            .Set("bgView", Rect("BgView", content))
            .Set("mapView", Rect("MapView", content))
            .Set("gridView", Rect("GridView", content))
            .Set("mapDialog", Dialog(canvas))
            .Set("colors", new List<Color> { new Color(0.36f, 0.78f, 0.93f), new Color(0.55f, 0.85f, 0.45f), new Color(0.98f, 0.72f, 0.35f) })
            .Set("scrollRect", scroll);
        Button("Close", canvas, map.OnCloseClick, "Close");
    }

    public static void BuildMap()
    {
        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        // There are three layers, each with three images. Image i sits at x = 150i - 300, y =
        // 700i, so Cloud1 is at (-150, 700) and Cloud3 at (150, 2100). The layers are built before
        // the scroll, so they come earlier among the canvas children.
        var layers = new[] { ("DistantView", "Cloud"), ("CloseView", "Hill"), ("NearView", "Tree") };
        var views = new List<RectTransform>();
        foreach (var (view, part) in layers)
        {
            var rect = Rect(view, canvas);
            for (int i = 1; i <= 3; i++) Image(part + i, rect).rectTransform.anchoredPosition = new Vector2(i * 150 - 300, i * 700);
            views.Add(rect);
        }
        var (scroll, content) = Scroll(canvas);
        var parallax = Obj("Map", null).AddComponent<MapParallax>();
        // The listener is persistent, like the scene-wired buttons, so every scroll value change
        // reaches parallax.OnScrollValueChanged.
        scroll.onValueChanged.AddPersistentListener(parallax.OnScrollValueChanged);
        // views[0] to views[2] follow the order of layers: distant, close, near.
        parallax.Set("scrollRect", scroll)
            .Set("scrollContent", content)
            .Set("distantView", views[0])
            .Set("closeView", views[1])
            .Set("nearView", views[2])
            .Set("gridView", Rect("GridView", content))
            .Set("mapDialog", Dialog(canvas));
    }

    static (ScrollRect, RectTransform) Scroll(Transform canvas)
    {
        var scroll = Ui("Scroll", canvas).AddComponent<ScrollRect>();
        scroll.content = Rect("Content", scroll.transform);
        // The content is 640 by 1136, the same as the screen size that Host.Setup sets.
        scroll.content.sizeDelta = new Vector2(640, 1136);
        return (scroll, scroll.content);
    }

    /// <summary>Hidden until a marker shows it; Show relabels the children named "Text" and "LevelLabel".</summary>
    static MapDialog Dialog(Transform canvas)
    {
        var go = Ui("MapDialog", canvas);
        var dialog = go.AddComponent<MapDialog>();
        Text("LevelLabel", go.transform);
        dialog.Set("levelText", Text("LevelText", go.transform))
            .Set("crystalText", Text("CrystalText", go.transform))
            .Set("crystalImage", Image("CrystalImage", go.transform))
            .Set("crystalFullImage", Image("CrystalFullImage", go.transform));
        Button("Play", go.transform, dialog.OnClick, "Play");
        Button("Close", go.transform, dialog.Close);
        // The dialog is deactivated only after all its fields and buttons are wired.
        go.SetActive(false);
        return dialog;
    }
}

/// <summary>Host side: names a map marker "LevelN" once the map has set it up, so typed commands can click it.</summary>
public class MarkerName : MonoBehaviour
{
    void Start()
    {
        // MapGrid is tried first and Map2Grid second. The private field read is level on MapGrid
        // and m_Level on Map2Grid.
        Component grid = GetComponent<MapGrid>();
        grid ??= GetComponent<Map2Grid>();
        var field = grid.GetType().GetField(grid is MapGrid ? "level" : "m_Level", BindingFlags.Instance | BindingFlags.NonPublic);
        // The name is taken from the field's value at Start; level 7, for example, gives Level7.
        name = "Level" + field.GetValue(grid);
    }
}
