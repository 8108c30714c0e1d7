/*
 * Reads a level's text asset from a Resources folder chosen by ABTest flags, parses it into
 * ShapeInfo entries cached per level, and Build turns those entries into StageShape objects under
 * a new "stage" GameObject with a Stage component. The last entry becomes the goal shape and
 * crystals the user has already collected are set to zero. GetMaterialType picks the visual
 * pattern name for a level from the same flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageBuilder : MonoBehaviour {
    public struct ShapeInfo {
        public string name;
        public int rotation;
        /// <summary>
        /// Crystal count read from the level text; Build overrides it with 0 once collected.
        /// </summary>
        public int crystal;
    }

    public struct StageInfo {
        public List<ShapeInfo> shapeList;
    }

    public struct ShapeIndex {
        public int level;
        public int index;
    }

    /// <summary>
    /// Parsed levels kept for the rest of the run until ClearCache replaces the dictionary.
    /// </summary>
    static Dictionary<int, StageInfo> stageCachedMap = new Dictionary<int, StageInfo>();

    private static StageInfo ParseLevelText(string text) {
        var lines = text.Split('\n');
        StageInfo stage;
        stage.shapeList = new List<ShapeInfo>();

        var i = 0;
        foreach (var line in lines) {
            // Parsing stops at the first empty line, so anything after a blank line is ignored.
            if (line == string.Empty) {
                break;
            }
            // The first line is a header and is skipped.
            if(i == 0) {
                i++;
                continue;
            }
            var fragments = line.Split(' ');
            // Each line is "name rotation crystal" split on single spaces, for example "Cube 90 1"
            // gives rotation 90 and one crystal.
            stage.shapeList.Add(new ShapeInfo() { name = fragments[0], rotation = int.Parse(fragments[1]), crystal = int.Parse(fragments[2]) });
            i++;
        }

        return stage;
    }

    private static string GetLevelText(int level) {
        string prefix = string.Empty;
        if (ABTest.IsDebugOldLevel()) {
            prefix = "Level/";
        }else if(ABTest.IsMapEnabled() || ABTest.IsMap2Enabled()) {
            prefix = "Level3/";
        } else {
            prefix = "Level2/";
        }
        var txt = Resources.Load(prefix + level) as TextAsset;
        if (txt == null) {
            Debug.LogError("Level not found. level=" + level);
            return null;
        }

        return txt.text;
    }

    public static StageInfo CachedStageInfo(int level) {
        if (!stageCachedMap.ContainsKey(level)) {
            var text = GetLevelText(level);
            var info = ParseLevelText(text);

            stageCachedMap[level] = info; 
        }

        return stageCachedMap[level];
    }

    public static void ClearCache() {
        stageCachedMap = new Dictionary<int, StageInfo>();
    }

    public static string GetMaterialType(int level) {
        if (ABTest.IsDebugOldLevel()) {
            // Levels are grouped in fives, so level 12 gives (12-1)/5 = 2 and "Pattern2"; the
            // modulus sets how many patterns cycle.
            return "Pattern" + (Mathf.Floor((level - 1)/5) % 11);
        }
        if (ABTest.IsMoreBgPatterns()) {
            return "Pattern" + (Mathf.Floor((level - 1)/5) % 31);
        }else if(ABTest.IsChangeEveryLevel()) {
            // One pattern per level, so level 33 gives 32 % 31 = 1 and "Pattern1".
            return "Pattern" + ((level-1) % 31);
        } else {
            return "Pattern" + (Mathf.Floor((level - 1)/5) % 21);
        }
    }

    #region API
    public GameObject Build(int level, 
                            int beginningShapeIndex, 
                            bool bVisibleAll, 
                            string materialType, 
                            System.Action<StageShape> onShapeChanged, 
                            System.Action<int, int> onLand) {
        var info = CachedStageInfo(level);

        var stageObj = new GameObject("stage");
        var stage = stageObj.AddComponent<Stage>();
        var shapes = new List<StageShape>();

        int i = 0;
        foreach (var shape in info.shapeList) {
            var shapeObj = GenerateShape(shape.name, stageObj);
            var stageShape = shapeObj.GetComponent<StageShape>();
            // Only the last entry of the level is the goal shape.
            bool bGoalShape = (i + 1 == info.shapeList.Count);
            // Already collected crystals for this level and shape index are not placed again.
            int crystal = !UserDataUtil.HasGotCrystal(level, i) ? shape.crystal : 0;
            stageShape.Setup(i, bGoalShape, materialType, shape.rotation, crystal);
            shapes.Add(stageShape);

            i++;
        }

        stage.Setup(shapes, materialType, beginningShapeIndex, bVisibleAll, onShapeChanged, onLand);

        return stageObj;
    }

    public static GameObject GenerateShape(string name, GameObject parent) {
        var prefab = Resources.Load("Shape/" + name) as GameObject;
        if(prefab == null) {
            Debug.LogError("Shape not found.name=" + name);
        }

        var go = Instantiate(prefab, parent.transform);

        var renderers = go.GetComponentsInChildren<MeshRenderer>();
        foreach (var render in renderers) {
            // 例外
            render.receiveShadows = !ViewHelper.IsMatchedIPhoneXScreenSize();
        }

        return go;
    }

    public void DestroyStage(GameObject stage) {
        Destroy(stage);
    }
    #endregion
}
