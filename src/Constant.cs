/*
 * Holds the game's fixed numbers and lookup tables as static members, so callers read them through
 * the class name without needing an instance. Achievement lookups all go through
 * GetAchievementDataList, which picks one of two static lists by ABTest.IsNewSkin().
 * GetEnvironmentDataList and GetAchievementData both work on whichever list that returns, so the
 * A/B flag decides what every achievement lookup sees. GetTrophyRecord reads TROPHY_TIME_DICT by
 * level and difficulty. GetColor turns material type names into colors and caches each result in a
 * static dictionary that lives for the whole process.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Constant : MonoBehaviour
{
    /// <summary>
    /// Declared static readonly rather than const because a Vector3 struct cannot be a C# constant;
    /// callers reading it get their own copy of the struct.
    /// </summary>
    public static readonly Vector3 INIT_PLAYER_POS = new Vector3(0, 0.4f, 0);

    /// <summary>
    /// Fixed width and height pair, 640 by 1136, a portrait ratio of about 0.563 (640 / 1136).
    /// </summary>
    public const int FIX_WIDTH = 640;
    public const int FIX_HEIGHT = 1136;

    /// <summary>
    /// Level bounds 1 and 999; levels up to 999 stay below 1000, which is what lets GetLevelId add
    /// difficulty * 1000 without two different pairs producing the same id.
    /// </summary>
    public const int MIN_LEVEL = 1;
    public const int MAX_LEVEL = 999;

    public const int MAX_LEVEL_MAP = 250;

    /// <summary>
    /// Initial balls each user gets.
    /// </summary>
    public const int INITIAL_BALL_NUM = 15;

    /// <summary>
    /// The seconds to recovery ball.
    /// </summary>
    public const int RECOVERY_SECONDS = 120;

    /// <summary>
    /// The seconds for unlocking.
    /// </summary>
    public const int UNLOCK_SECONDS = 600;

    /// <summary>
    /// The seconds for auto reset ball number.
    /// </summary>
    public const int RESET_BALL_SECONDS = 7200;

    /// <summary>
    /// The seconds to show notification.
    /// </summary>
    public const int NOTIFICATION_SECONDS = 86400;

    /// <summary>
    /// 最大経過時間
    /// </summary>
    public const int MAX_ELAPSED_TIME = 99999;

    /// <summary>
    /// Matches itemId 1 of the Environment entry with id 41 in ACHIEVEMENT_DATA_LIST2, whose
    /// condition is None with param1 0.
    /// </summary>
    public const int DEFAULT_ENVIRONMENT_ID = 1;

    /// <summary>
    /// One row of achievement data: id identifies the row, rewardType and itemId together name the
    /// item it grants, and condition and param1 pair a requirement kind with its number. Being a
    /// struct, each element read from a list or a foreach is a copy, so changing its fields does
    /// not alter the stored entry.
    /// </summary>
    public struct AchievementData
    {
        public int id;
        public AchievementRewardType rewardType;
        public int itemId;
        public AchievementCondition condition;
        /// <summary>
        /// Number that goes with condition, e.g. 3 for the PlayXGames entry with id 21 and 300 for
        /// the PickupXGems entry with id 17; entries with condition None carry 0.
        /// </summary>
        public int param1;
        /// <summary>
        /// Private, so code outside the struct cannot call it; the tables below use the implicit
        /// parameterless constructor with object initializers that set the public fields directly.
        /// </summary>
        private AchievementData(int id, AchievementRewardType rewardType, int itemId, AchievementCondition condition, int param1)
        {
            this.id = id;
            this.rewardType = rewardType;
            this.itemId = itemId;
            this.condition = condition;
            this.param1 = param1;
        }
    }

    /// <summary>
    /// Values are given explicitly, so each member keeps its integer even if members are reordered
    /// or new ones inserted.
    /// </summary>
    public enum AchievementCondition
    {
        None = 0,
        PickupXGems = 1,
        PlayXGames = 2,
        PlayXDays = 3,
        Score = 4,
    }

    /// <summary>
    /// Says which kind of item itemId refers to; the same itemId can appear under both kinds, e.g.
    /// itemId 1 under Player (id 1) and under Environment (id 41).
    /// </summary>
    public enum AchievementRewardType
    {
        Player = 0,
        Environment = 1,
    }

    public enum PlayMode
    {
        Swipe = 0,
        Gyro = 1,
    }

    /// <summary>
    /// Table used when ABTest.IsNewSkin() is false: 18 entries, all of reward type Player, so
    /// GetEnvironmentDataList returns an empty list in that case. Entries are kept in list order,
    /// not id order, and ids are distinct within the list, so GetAchievementData finds at most one
    /// match.
    /// </summary>
    private static readonly List<AchievementData> ACHIEVEMENT_DATA_LIST = new List<AchievementData>()
    {
        new AchievementData{ id=1, rewardType=AchievementRewardType.Player, itemId=1, condition=AchievementCondition.None, param1=0 },
        new AchievementData{ id=21, rewardType=AchievementRewardType.Player, itemId=111, condition=AchievementCondition.PlayXGames, param1=3 },
        new AchievementData{ id=11, rewardType=AchievementRewardType.Player, itemId=113, condition=AchievementCondition.PickupXGems, param1=5 },
        new AchievementData{ id=22, rewardType=AchievementRewardType.Player, itemId=112, condition=AchievementCondition.PlayXGames, param1=15 },
        new AchievementData{ id=23, rewardType=AchievementRewardType.Player, itemId=115, condition=AchievementCondition.PlayXGames, param1=25 },
        new AchievementData{ id=12, rewardType=AchievementRewardType.Player, itemId=116, condition=AchievementCondition.PickupXGems, param1=15 },
        new AchievementData{ id=31, rewardType=AchievementRewardType.Player, itemId=212, condition=AchievementCondition.PlayXDays, param1=2 },
        new AchievementData{ id=32, rewardType=AchievementRewardType.Player, itemId=213, condition=AchievementCondition.PlayXDays, param1=3 },
        new AchievementData{ id=33, rewardType=AchievementRewardType.Player, itemId=215, condition=AchievementCondition.PlayXDays, param1=7 },
        new AchievementData{ id=13, rewardType=AchievementRewardType.Player, itemId=114, condition=AchievementCondition.PickupXGems, param1=30 },
        new AchievementData{ id=14, rewardType=AchievementRewardType.Player, itemId=126, condition=AchievementCondition.PickupXGems, param1=50 },
        new AchievementData{ id=15, rewardType=AchievementRewardType.Player, itemId=125, condition=AchievementCondition.PickupXGems, param1=100 },
        new AchievementData{ id=16, rewardType=AchievementRewardType.Player, itemId=124, condition=AchievementCondition.PickupXGems, param1=200 },
        new AchievementData{ id=24, rewardType=AchievementRewardType.Player, itemId=401, condition=AchievementCondition.PlayXGames, param1=100 },
        new AchievementData{ id=17, rewardType=AchievementRewardType.Player, itemId=301, condition=AchievementCondition.PickupXGems, param1=300 },
        new AchievementData{ id=25, rewardType=AchievementRewardType.Player, itemId=127, condition=AchievementCondition.PlayXGames, param1=500 },
        new AchievementData{ id=18, rewardType=AchievementRewardType.Player, itemId=211, condition=AchievementCondition.PickupXGems, param1=500 },
        new AchievementData{ id=26, rewardType=AchievementRewardType.Player, itemId=214, condition=AchievementCondition.PlayXGames, param1=1000 },
    };

    /// <summary>
    /// Table used when ABTest.IsNewSkin() is true: the same 18 Player entries in the same order,
    /// followed by six Environment entries with ids 41 to 46 and itemIds 1, 3, 2, 4, 5, 6 in that
    /// order. Nothing links the Player rows of the two tables, so a change to one of them has to be
    /// made in both lists.
    /// </summary>
    private static readonly List<AchievementData> ACHIEVEMENT_DATA_LIST2 = new List<AchievementData>()
    {
        new AchievementData{ id=1, rewardType=AchievementRewardType.Player, itemId=1, condition=AchievementCondition.None, param1=0 },
        new AchievementData{ id=21, rewardType=AchievementRewardType.Player, itemId=111, condition=AchievementCondition.PlayXGames, param1=3 },
        new AchievementData{ id=11, rewardType=AchievementRewardType.Player, itemId=113, condition=AchievementCondition.PickupXGems, param1=5 },
        new AchievementData{ id=22, rewardType=AchievementRewardType.Player, itemId=112, condition=AchievementCondition.PlayXGames, param1=15 },
        new AchievementData{ id=23, rewardType=AchievementRewardType.Player, itemId=115, condition=AchievementCondition.PlayXGames, param1=25 },
        new AchievementData{ id=12, rewardType=AchievementRewardType.Player, itemId=116, condition=AchievementCondition.PickupXGems, param1=15 },
        new AchievementData{ id=31, rewardType=AchievementRewardType.Player, itemId=212, condition=AchievementCondition.PlayXDays, param1=2 },
        new AchievementData{ id=32, rewardType=AchievementRewardType.Player, itemId=213, condition=AchievementCondition.PlayXDays, param1=3 },
        new AchievementData{ id=33, rewardType=AchievementRewardType.Player, itemId=215, condition=AchievementCondition.PlayXDays, param1=7 },
        new AchievementData{ id=13, rewardType=AchievementRewardType.Player, itemId=114, condition=AchievementCondition.PickupXGems, param1=30 },
        new AchievementData{ id=14, rewardType=AchievementRewardType.Player, itemId=126, condition=AchievementCondition.PickupXGems, param1=50 },
        new AchievementData{ id=15, rewardType=AchievementRewardType.Player, itemId=125, condition=AchievementCondition.PickupXGems, param1=100 },
        new AchievementData{ id=16, rewardType=AchievementRewardType.Player, itemId=124, condition=AchievementCondition.PickupXGems, param1=200 },
        new AchievementData{ id=24, rewardType=AchievementRewardType.Player, itemId=401, condition=AchievementCondition.PlayXGames, param1=100 },
        new AchievementData{ id=17, rewardType=AchievementRewardType.Player, itemId=301, condition=AchievementCondition.PickupXGems, param1=300 },
        new AchievementData{ id=25, rewardType=AchievementRewardType.Player, itemId=127, condition=AchievementCondition.PlayXGames, param1=500 },
        new AchievementData{ id=18, rewardType=AchievementRewardType.Player, itemId=211, condition=AchievementCondition.PickupXGems, param1=500 },
        new AchievementData{ id=26, rewardType=AchievementRewardType.Player, itemId=214, condition=AchievementCondition.PlayXGames, param1=1000 },

        new AchievementData{ id=41, rewardType=AchievementRewardType.Environment, itemId=1, condition=AchievementCondition.None, param1=0 },
        new AchievementData{ id=42, rewardType=AchievementRewardType.Environment, itemId=3, condition=AchievementCondition.Score, param1=50 },
        new AchievementData{ id=43, rewardType=AchievementRewardType.Environment, itemId=2, condition=AchievementCondition.Score, param1=100 },
        new AchievementData{ id=44, rewardType=AchievementRewardType.Environment, itemId=4, condition=AchievementCondition.PickupXGems, param1=150 },
        new AchievementData{ id=45, rewardType=AchievementRewardType.Environment, itemId=5, condition=AchievementCondition.PlayXGames, param1=150 },
        new AchievementData{ id=46, rewardType=AchievementRewardType.Environment, itemId=6, condition=AchievementCondition.PlayXDays, param1=5 },
    };

    /// <summary>
    /// One number per difficulty for a level; in every row of TROPHY_TIME_DICT the values fall from
    /// normal to hard to expert.
    /// </summary>
    public struct TrophyRecord
    {
        public int normal;
        public int hard;
        public int expert;
    }

    /// <summary>
    /// Keyed by levels 1 to 30; GetTrophyRecord falls back to 10000 for any level not in this
    /// table, such as 0 or 31. The field is readonly but the dictionary is not, so its contents can
    /// still be changed by any caller.
    /// </summary>
    public static readonly Dictionary<int, TrophyRecord> TROPHY_TIME_DICT = new Dictionary<int, TrophyRecord>()
    {
        { 1, new TrophyRecord{ normal=1500, hard=1100, expert=1000} },
        { 2, new TrophyRecord{ normal=3800, hard=2900, expert=2700} },
        { 3, new TrophyRecord{ normal=3400, hard=2100, expert=1900} },
        { 4, new TrophyRecord{ normal=3500, hard=2900, expert=2700} },
        { 5, new TrophyRecord{ normal=6500, hard=4500, expert=4100} },
        { 6, new TrophyRecord{ normal=5300, hard=4200, expert=3800} },
        { 7, new TrophyRecord{ normal=3700, hard=3100, expert=2900} },
        { 8, new TrophyRecord{ normal=3500, hard=2500, expert=2300} },
        { 9, new TrophyRecord{ normal=6000, hard=5100, expert=4700} },
        { 10, new TrophyRecord{ normal=22600, hard=14800, expert=13500} },
        { 11, new TrophyRecord{ normal=5400, hard=4200, expert=3800} },
        { 12, new TrophyRecord{ normal=8400, hard=6800, expert=6100} },
        { 13, new TrophyRecord{ normal=7400, hard=4900, expert=4400} },
        { 14, new TrophyRecord{ normal=14800, hard=12500, expert=11400} },
        { 15, new TrophyRecord{ normal=1800, hard=1400, expert=1300} },
        { 16, new TrophyRecord{ normal=2300, hard=1800, expert=1700} },
        { 17, new TrophyRecord{ normal=2900, hard=2500, expert=2300} },
        { 18, new TrophyRecord{ normal=6200, hard=4100, expert=3700} },
        { 19, new TrophyRecord{ normal=5900, hard=5000, expert=4500} },
        { 20, new TrophyRecord{ normal=15500, hard=10900, expert=9900} },
        { 21, new TrophyRecord{ normal=2500, hard=2100, expert=1900} },
        { 22, new TrophyRecord{ normal=4300, hard=3600, expert=3300} },
        { 23, new TrophyRecord{ normal=6900, hard=5800, expert=5300} },
        { 24, new TrophyRecord{ normal=5900, hard=4900, expert=4500} },
        { 25, new TrophyRecord{ normal=11400, hard=8200, expert=7400} },
        { 26, new TrophyRecord{ normal=3000, hard=2500, expert=2300} },
        { 27, new TrophyRecord{ normal=2500, hard=2100, expert=1900} },
        { 28, new TrophyRecord{ normal=4700, hard=3900, expert=3600} },
        { 29, new TrophyRecord{ normal=7800, hard=5600, expert=5100} },
        { 30, new TrophyRecord{ normal=11800, hard=10000, expert=9100} },
    };

    /// <summary>
    /// Returns the static list itself, not a copy, so anything a caller adds or removes changes
    /// every later lookup through this class. The A/B flag is checked again on each call rather
    /// than stored.
    /// </summary>
    public static List<AchievementData> GetAchievementDataList()
    {
        if (ABTest.IsNewSkin())
        {
            return ACHIEVEMENT_DATA_LIST2;
        }
        return ACHIEVEMENT_DATA_LIST;
    }

    /// <summary>
    /// Builds a new list on each call holding the Environment-type entries in table order; with the
    /// new-skin table that gives ids 41 to 46, with the other table an empty list.
    /// </summary>
    public static List<AchievementData> GetEnvironmentDataList()
    {
        var list = Constant.GetAchievementDataList();
        return list.Where(m => m.rewardType == AchievementRewardType.Environment).ToList();
    }

    /// <summary>
    /// Linear search over the active table that returns the first entry whose id matches, or null
    /// when none does; the return type is nullable because a struct cannot itself be null. For
    /// example, GetAchievementData(41) finds an entry only when ABTest.IsNewSkin() is true.
    /// </summary>
    public static AchievementData? GetAchievementData(int id)
    {
        var list = Constant.GetAchievementDataList();

        foreach (var m in list)
        {
            if (m.id == id)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the level identifier.
    /// </summary>
    /// <returns>The level identifier.</returns>
    /// <param name="level">Level.</param>
    /// <param name="difficulty">Difficulty.</param>
    public static int GetLevelId(int level, Difficulty difficulty)
    {
        // Packs level and difficulty into one int: for a difficulty whose integer value is 2,
        // level 12 becomes 2012. Levels from MIN_LEVEL to MAX_LEVEL stay under 1000, so distinct
        // pairs with non-negative difficulty values give distinct ids.
        return level + (int)difficulty * 1000;
    }

    /// <summary>
    /// Returns the label shown for a difficulty; Normal and any value without its own case get
    /// "NORMAL" from the default branch.
    /// </summary>
    public static string GetDifficultyName(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Hard: return "EXPERT";
            case Difficulty.Expert: return "EXPERT45°";
            default: return "NORMAL";
        }
    }

    /// <summary>
    /// Looks up the per-difficulty number for a level, e.g. level 10 gives 22600 on Normal, 14800
    /// on Hard and 13500 on Expert. Levels outside 1 to 30 get 10000 whatever the difficulty.
    /// </summary>
    public static int GetTrophyRecord(int level, Difficulty difficulty)
    {
        // Checked first so the indexer below never throws KeyNotFoundException for a level that is
        // not in the table.
        if (TROPHY_TIME_DICT.ContainsKey(level) == false)
        {
            return 10000;
        }

        TrophyRecord record = TROPHY_TIME_DICT[level];

        switch (difficulty)
        {
            case Difficulty.Hard:
                return record.hard;
            case Difficulty.Expert:
                return record.expert;
            // Normal shares its branch with default, so any difficulty value without its own case
            // reads the normal column.
            case Difficulty.Normal:
            default:
                return record.normal;
        }
    }

    /// <summary>
    /// Cache shared by all callers for the life of the process. Keys are the material type strings
    /// exactly as passed and compared case-sensitively, so "pattern1" and "Pattern1" are separate
    /// entries, and the lowercase one gets the default color.
    /// </summary>
    private static Dictionary<string, Color> COLOR_MAP = new Dictionary<string, Color>();

    /// <summary>
    /// Returns the cached color for a name if there is one; otherwise it picks a hex string by
    /// name, parses it with ColorUtility.TryParseHtmlString, stores the result and returns it. For
    /// example, the first GetColor("Pattern3") parses and caches, and later calls return the stored
    /// value without parsing. Any name without a case, such as "Environment1" or "Pattern31", gets
    /// the default color and is cached under its own name. The name must not be null, since
    /// Dictionary.ContainsKey throws ArgumentNullException for a null key.
    /// </summary>
    public static Color GetColor(string materialType)
    {
        if (COLOR_MAP.ContainsKey(materialType))
        {
            return COLOR_MAP[materialType];
        }

        // Left unassigned here; every branch of the switch, the default included, assigns it
        // through the out parameter, which is what lets the cache write below compile.
        Color color;

        switch (materialType)
        {
            case "Pattern1":
                ColorUtility.TryParseHtmlString("#E7C562", out color);
                break;
            case "Pattern2":
                ColorUtility.TryParseHtmlString("#C3C3C3", out color);
                break;
            case "Pattern3":
                ColorUtility.TryParseHtmlString("#4C247F", out color);
                break;
            case "Pattern4":
                ColorUtility.TryParseHtmlString("#ED9E9A", out color);
                break;
            case "Pattern5":
                ColorUtility.TryParseHtmlString("#DD935E", out color);
                break;
            case "Pattern6":
                ColorUtility.TryParseHtmlString("#292929", out color);
                break;
            case "Pattern7":
                ColorUtility.TryParseHtmlString("#8DB49E", out color);
                break;
            case "Pattern8":
                ColorUtility.TryParseHtmlString("#264BC8", out color);
                break;
            case "Pattern9":
                ColorUtility.TryParseHtmlString("#009CCC", out color);
                break;
            case "Pattern10":
                ColorUtility.TryParseHtmlString("#32A48E", out color);
                break;
            case "Pattern11":
                ColorUtility.TryParseHtmlString("#6E139C", out color);
                break;
            case "Pattern12":
                ColorUtility.TryParseHtmlString("#7292AC", out color);
                break;
            case "Pattern13":
                ColorUtility.TryParseHtmlString("#006387", out color);
                break;
            case "Pattern14":
                ColorUtility.TryParseHtmlString("#A94352", out color);
                break;
            case "Pattern15":
                ColorUtility.TryParseHtmlString("#00A178", out color);
                break;
            case "Pattern16":
                ColorUtility.TryParseHtmlString("#90004A", out color);
                break;
            case "Pattern17":
                ColorUtility.TryParseHtmlString("#E7AB3A", out color);
                break;
            case "Pattern18":
                ColorUtility.TryParseHtmlString("#4F1EAB", out color);
                break;
            case "Pattern19":
                ColorUtility.TryParseHtmlString("#13A174", out color);
                break;
            case "Pattern20":
                ColorUtility.TryParseHtmlString("#E57851", out color);
                break;
            case "Pattern21":
                ColorUtility.TryParseHtmlString("#9C5ABD", out color);
                break;
            case "Pattern22":
                ColorUtility.TryParseHtmlString("#2FAFAC", out color);
                break;
            case "Pattern23":
                ColorUtility.TryParseHtmlString("#0092FF", out color);
                break;
            case "Pattern24":
                ColorUtility.TryParseHtmlString("#FFD200", out color);
                break;
            case "Pattern25":
                ColorUtility.TryParseHtmlString("#CCCCCC", out color);
                break;
            case "Pattern26":
                ColorUtility.TryParseHtmlString("#FF3D00", out color);
                break;
            case "Pattern27":
                ColorUtility.TryParseHtmlString("#C13FDA", out color);
                break;
            case "Pattern28":
                ColorUtility.TryParseHtmlString("#2677C1", out color);
                break;
            case "Pattern29":
                ColorUtility.TryParseHtmlString("#242424", out color);
                break;
            case "Pattern30":
                ColorUtility.TryParseHtmlString("#6669FF", out color);
                break;
            // Environment names take the same "Environment" plus id form that
            // DebugEnvironmentScreenshot builds from environment itemIds; there is no case for id
            // 1.
            case "Environment2":
                ColorUtility.TryParseHtmlString("#00092B", out color);
                break;
            case "Environment3":
                ColorUtility.TryParseHtmlString("#4C84AB", out color);
                break;
            case "Environment4":
                ColorUtility.TryParseHtmlString("#77A2FF", out color);
                break;
            case "Environment5":
                ColorUtility.TryParseHtmlString("#184265", out color);
                break;
            case "Environment6":
                ColorUtility.TryParseHtmlString("#0D2D46", out color);
                break;
            default:
                ColorUtility.TryParseHtmlString("#3F646F", out color);
                break;
        }

        // Stored after the switch so that later calls for this name return early from the cache
        // check; indexer assignment adds or overwrites, so it does not throw for a key that
        // already exists.
        COLOR_MAP[materialType] = color;

        return color;
    }
}
