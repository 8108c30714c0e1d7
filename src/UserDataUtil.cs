/*
 * Keeps all player progress in one static UserData object, saved as JSON that is encrypted and
 * Base64-encoded into a single file under the persistent data path. Load must run before Save,
 * because it sets the save path and fills two dictionaries: achievements by id and per-level
 * crystal records by level. While playing, these dictionaries are the live copies, and each Save
 * copies them back into the serialized lists. A level run works on a temporary level record and
 * crystal count, opened by PrepareTempUserLevelData and committed by FixTempUserLevelData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class UserDataUtil : MonoBehaviour
{
    // ===============================================================
    // DEFINE
    // ===============================================================
    [Serializable]
    private class UserData
    {
        public int recover_time;
        public int result_ads_num;
        public int review_status;
        public bool isNoAdsAndInfiniteBalls;
        public int lastSelectBallAt;
        public int lastPlayedAt;
        public int crystalNum;
        public int lossesNum; // 負け回数
        public int lastAdsCompletedAt;
        public int score;
        public int playCount;
        public int consecutiveBaseDay; // n日連続プレイの起点日
        public int shopCheckedAt; // ショップを見た時刻
        public int lastAchievementAt;
        public int bestScore;

		/// <summary>
		/// Field initializers set the defaults for a new profile, and because Load uses
		/// FromJsonOverwrite they also stay in place for any key the saved JSON lacks.
		/// </summary>
		public UserLevelData[] user_level_data = new UserLevelData[Constant.MAX_LEVEL];
        public bool replay_enabled = true;
        public bool bgm_enabled = true;
        public bool se_enabled = true;
        public int ball_num = Constant.INITIAL_BALL_NUM;
        public int[] unlocked_time_list = new int[Constant.MAX_LEVEL];
        public UserLevelData first_user_level_data = new UserLevelData();
        public string language = string.Empty;
        public List<UserLevelDataV2> user_level_data_list_v2 = new List<UserLevelDataV2>();
        public List<int> unlocked_user_ball = new List<int>();
        public int ballId = 1;
        public List<UserAchievement> user_achievement_list = new List<UserAchievement>();
        public UserSummaryData user_summary_data = new UserSummaryData();
        public float mouse_sensitivity = 0.5f;
        public int lastPlayedLevel = 1;
        public int lastPlayedDifficulty = 1;

        public int currentLevel = 1;
        public List<int> currentGotCrystal = new List<int>();
        /// <summary>
        /// achievementList and userLevelDataListV3 only matter during Load and Save; in between,
        /// the two cache dictionaries hold the current values.
        /// </summary>
        public List<UserAchievement> achievementList = new List<UserAchievement>();
        public int playerId = 1;
        public int consecutiveDays = 1;
        public List<UserLevelDataV3> userLevelDataListV3 = new List<UserLevelDataV3>();
        public int environmentId = 1;
    }

	// ===============================================================
	// VARIABLE
	// ===============================================================
	private static string SAVE_PATH = string.Empty;

    // ===============================================================
    // PUBLIC VARIABLE
    // ===============================================================
    public static LanguageInfo[] LANGUAGES = {
        new LanguageInfo { systemLanguage = SystemLanguage.English, index = 0, code = "en", name = "English" },
        new LanguageInfo { systemLanguage = SystemLanguage.Japanese, index = 1, code = "ja", name = "日本語" },
        new LanguageInfo { systemLanguage = SystemLanguage.ChineseSimplified, index = 2, code = "sc", name = "簡體中文 " },
        new LanguageInfo { systemLanguage = SystemLanguage.ChineseTraditional, index = 3, code = "tc", name = "繁體中文" },
        new LanguageInfo { systemLanguage = SystemLanguage.Korean, index = 4, code = "ko", name = "한국어 " }
    };

    // キャッシュ
    private static Dictionary<int, UserAchievement> s_CachedAchievement = new Dictionary<int, UserAchievement>();
    /// <summary>
    /// Keyed by level number and filled by Load or SetUserLevelData; together with the achievement
    /// cache, keyed by id, it is what Save writes back.
    /// </summary>
    private static Dictionary<int, UserLevelDataV3> s_CachedLevelData = new Dictionary<int, UserLevelDataV3>();
    /// <summary>
    /// Non-null only between PrepareTempUserLevelData and FixTempUserLevelData; while it is set,
    /// HasGotCrystal reads it instead of the cache.
    /// </summary>
    private static UserLevelDataV3 s_TempLevelData = null;
    /// <summary>
    /// Crystal total for the run in progress, copied from crystalNum on prepare and written back on
    /// fix.
    /// </summary>
    private static int s_TempCrystalNum = 0;

    // ===============================================================
    // LOAD / SAVE
    // ===============================================================

    private static UserData userData = new UserData();

    /// <summary>
    /// Set only after a file has actually been read, so a missing file leaves it false and the next
    /// Load checks the disk again.
    /// </summary>
    private static bool isLoaded = false;

    public static void Load()
    {
        // Once a load has succeeded, later calls return here and cannot replace in-memory changes
        // with the file contents.
        if (isLoaded) return;
        
        // Save writes to this path, so it relies on Load having set it first.
        SAVE_PATH = Application.persistentDataPath + "/persistent_user_data";
        if (!File.Exists(SAVE_PATH)) return;
        
        var fileData = File.ReadAllText(SAVE_PATH);
        // Content that is not valid Base64 makes Convert.FromBase64String throw, and nothing here
        // catches it.
        var data = Enc.DecryptString(fileData);

        JsonUtility.FromJsonOverwrite(data, userData);

        foreach (var achivement in userData.achievementList) {
            // If an id appears twice in the list, the last entry wins.
            s_CachedAchievement[achivement.achievementId] = achivement;
        }
        foreach (var levelData in userData.userLevelDataListV3) {
            s_CachedLevelData[levelData.level] = levelData;
        }

        isLoaded = true;
    }

    public static void Save()
    {
        // The lists are rebuilt from the caches so they include achievements created on first
        // access and levels committed by FixTempUserLevelData; list order follows dictionary
        // enumeration.
        userData.achievementList.Clear();
	    foreach (var achivement in s_CachedAchievement) {
		    userData.achievementList.Add(achivement.Value);
	    }
	    userData.userLevelDataListV3.Clear();
	    foreach (var levelData in s_CachedLevelData) {
		    userData.userLevelDataListV3.Add(levelData.Value);
	    }
	    var text = JsonUtility.ToJson(userData);
		var encodeText = Enc.EncryptString(text);
		// Each save replaces the whole file.
		File.WriteAllText(SAVE_PATH, encodeText);
	}

    public static void ResetAll()
    {
        // Only memory is reset: the file and isLoaded are untouched, so the next Save overwrites
        // the file with defaults.
        s_CachedAchievement.Clear();
        s_CachedLevelData.Clear();
        userData = new UserData();
    }

	// ===============================================================
	// RECORD
	// ===============================================================
	// 現在のユニティ時刻（UTC）をUNIX TIMESTAMPに変換
	public static int UnixTimestamp()
	{
		DateTime baseTime = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		// Whole seconds since the Unix epoch, truncated by the int cast.
		int unixtime = ( int ) ( DateTime.UtcNow - baseTime ).TotalSeconds;
		return unixtime;
	}

    public static void SetCurrentLevel(int level, bool bForce = false)
    {
        // Without bForce the level only moves forward: with currentLevel 5, SetCurrentLevel(3)
        // keeps 5, and SetCurrentLevel(3, true) sets 3.
        if (userData.currentLevel < level || bForce)
        {
            userData.currentLevel = level;
        }
    }

    public static int GetCurrentLevel()
    {
        return userData.currentLevel;
    }

    public static int GetCrystalNum()
    {
        return userData.crystalNum;
    }

    public static void SetCrystalNum(int crystalNum)
    {
        userData.crystalNum = crystalNum;
    }

    public static bool HasGotCrystal(int level, int index) {
        // With either map test enabled, crystals are tracked per level; otherwise one flat list is
        // used and the level argument is ignored.
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled()) {
            // While a run is open, the temporary record is used whatever level is passed; with no
            // open run, a level that has no record yields false.
            var levelData = s_TempLevelData != null ? s_TempLevelData : GetUserLevelData(level);
            return levelData != null ? levelData.gotCrystals.Contains(index) : false;
        } else {
            return userData.currentGotCrystal.Contains(index);
        }
    }

    public static void AddGotCrystal(int index)
    {
        // Keeps the list free of duplicate indices.
        if (!userData.currentGotCrystal.Contains(index))
        {
            userData.currentGotCrystal.Add(index);
        }
    }

    public static void ClearCurrentGotCrystal()
    {
        userData.currentGotCrystal.Clear();
    }

    public static void ResetLossesNum() {
	    userData.lossesNum = 0;
    }
    
    public static void IncrementLossesNum() {
	    userData.lossesNum++;
    }

    public static int GetLossesNum() {
        return userData.lossesNum;
    }

    public static int GetLastAdsCompletedAt() {
        return userData.lastAdsCompletedAt;
    }

    public static int RefreshLastAdsCompletedAt() {
        // Stores the current timestamp and returns the same value.
        return userData.lastAdsCompletedAt = UnixTimestamp();
    }
    
    // ベストスコア取得
    public static int GetBestScore() {
        return userData.bestScore;
    }
    
    // 現在のスコア取得
    public static int GetScore()
    {
        return userData.score;
    }

    public static void AddScore(int score)
    {
        userData.score += score;
        // The best score only rises here; ResetScore and SetScore leave it unchanged.
        if (userData.bestScore < userData.score) {
            userData.bestScore = userData.score;
        }
    }

    public static void ResetScore()
    {
        userData.score = 0;
    }
    
    public static void SetScore(int score)
    {
        userData.score = score;
    }
    
    // 実績状況

    public static UserAchievement GetUserAchievement(int achievementId) {
        if (s_CachedAchievement.ContainsKey(achievementId)) {
            return s_CachedAchievement[achievementId];
        }
        
        // An unknown id is created on first access and stored in the cache, so the next Save
        // writes it even if it never changes.
        s_CachedAchievement[achievementId] = new UserAchievement();
        s_CachedAchievement[achievementId].achievementId = achievementId;
        if (achievementId == 1) {
            // 都会のチュートリアルが終わった状態から開始する
            s_CachedAchievement[achievementId].bClear = true;
        }
        if (achievementId == 41) {
            // 空港のチュートリアルが終わった状態から開始する
            s_CachedAchievement[achievementId].bClear = true;
        }
        
        return s_CachedAchievement[achievementId];
    }

    [Serializable]
    private class UserLevelData
    {
        public bool cleared;
        public bool trophy;
        public int best_time;
    }

    [Serializable]
    private class UserLevelDataV2
    {
        public int level;
        public bool bNormal;
        public bool bHard;
        public bool bExpert;
        public bool bNormalTrophy;
        public bool bHardTrophy;
        public bool bExpertTrophy;
        public int normalBest;
        public int hardBest;
        public int expertBest;
        public int normalUnlockedTime;
        public int hardUnlockedTime;
        public int expertUnlockedTime;
    }

	[Serializable]
	public class UserLevelDataV3
	{
		public int level;
		public List<int> gotCrystals = new List<int>();
	}

    public static UserLevelDataV3 GetUserLevelData(int level) {
	    // Returns null for a level with no record; it does not create one.
	    if (s_CachedLevelData.ContainsKey(level)) {
		    return s_CachedLevelData[level];
	    }
	    return null;
    }
    
    private static void SetUserLevelData(UserLevelDataV3 data) {
		// Level 0 is rejected along with null, so a record must carry a real level before it can
		// be stored.
		if (data == null || data.level == 0) {
			Debug.LogError("UserLevelDataV3 is invalid");
			return;
		}
		s_CachedLevelData[data.level] = data;
    }

    public static void SetTempCrystal(int shapeIndex) {
        // PrepareTempUserLevelData must have run first, since s_TempLevelData is null otherwise.
        // An index that is already present changes nothing, so the count rises once per new
        // crystal.
        if (!s_TempLevelData.gotCrystals.Contains(shapeIndex)) {
            s_TempLevelData.gotCrystals.Add(shapeIndex);
            s_TempCrystalNum++;
        }
    }

    public static int GetTempCrystalNum() {
        return s_TempCrystalNum;
    }

    public static void PrepareTempUserLevelData(int level) {
        // Example: with crystalNum 10, two new crystals through SetTempCrystal make
        // GetTempCrystalNum return 12, while crystalNum stays 10 until FixTempUserLevelData.
        s_TempCrystalNum = GetCrystalNum();
        // For a level that already has a record, this is the cached object itself, so added
        // crystals show up in the cache at once; a new level's record is only stored by the fix.
        s_TempLevelData = GetUserLevelData(level);
        if (s_TempLevelData == null) {
            s_TempLevelData = new UserLevelDataV3();
            s_TempLevelData.level = level;
        }
    }

    public static void FixTempUserLevelData() {
        Debug.Log($"FIX1: {userData.crystalNum}");
        // Must follow PrepareTempUserLevelData; with no open run, SetUserLevelData receives null
        // and logs an error.
        SetUserLevelData(s_TempLevelData);
        SetCrystalNum(s_TempCrystalNum);
        // Closing the run makes HasGotCrystal read from the cache again; s_TempCrystalNum keeps
        // its value until the next prepare.
        s_TempLevelData = null;
        Debug.Log($"FIX2: {userData.crystalNum}");
    }

    public static bool IsCleared(int level) {
	    // Every level below currentLevel counts as cleared: with currentLevel 5, levels 1 to 4
	    // are.
	    return level < userData.currentLevel;
    }

    public static int GetPlayerId() {
        return userData.playerId;
    }

    public static void SetPlayerId(int id) {
        userData.playerId = id;
    }
    
    public static int GetEnvironmentId() {
	    return Constant.DEFAULT_ENVIRONMENT_ID;
    }

    public static void SetEnvironmentId(int id) {
        userData.environmentId = id;
    }

    // プレイ回数取得
    public static int GetPlayCount() {
        return userData.playCount;
    }

    // プレイ回数を＋1
    public static void IncrementPlayCount() {
        userData.playCount += 1;
    }

    // 任意条件を満たしていれば、過去n日間連続プレイのnを+1する
    public static void UpdateConsecutiveDays() {
        // Because consecutiveBaseDay starts at 0, the first call sees a huge gap, and the streak
        // restarts at 1 from now.
        var secondSinceBase = UserDataUtil.UnixTimestamp() - userData.consecutiveBaseDay;
        // A streak of n days grows once at least n days have passed since the base, and it resets
        // after more than n+1 days.
        var minSecondToAccreditTwo = (userData.consecutiveDays + 1) * 24 * 60 * 60;
        if (secondSinceBase > minSecondToAccreditTwo) {
            // 1日と認定
            userData.consecutiveDays = 1;
            userData.consecutiveBaseDay = UserDataUtil.UnixTimestamp();
            return;
        }
        
        // Example: base at 0 with consecutiveDays 2; at 50 hours (180000 s) the gap is not above
        // 259200 but is at least 172800, so the count becomes 3. A second call soon after needs
        // 259200 s and changes nothing, and the base stays fixed while the streak grows.
        var minSecondToAccredit = userData.consecutiveDays * 24 * 60 * 60;
        if (secondSinceBase >= minSecondToAccredit) {
            userData.consecutiveDays += 1;
            return;
        }
    }

    public static int GetConsecutiveDays() {
        return userData.consecutiveDays;
    }

    public static int GetShopCheckedAt() {
        return userData.shopCheckedAt;
    }

    public static void UpdateShopCheckedAt() {
        // Whole seconds from UnixTimestamp, like the other ...At fields.
        userData.shopCheckedAt = UserDataUtil.UnixTimestamp();
    }

    public static int GetLastAchievementAt() {
        return userData.lastAchievementAt;
    }

    public static void UpdateLastAchievementAt() {
        userData.lastAchievementAt = UserDataUtil.UnixTimestamp();
    }

    [Serializable]
    public class UserAchievement
    {
        public int achievementId;
        public bool bClear;
        public int clearedAt;
    }

	// ユーザーサマリーデータ
	[Serializable]
	public class UserSummaryData
	{
		public int playNum;			// プレイ回数
		public int clearNum;		// クリア回数
		public int failureNum;		// 失敗回数
		public int trophyNum;		// トロフィー獲得数
	}


	// ================================================================================
	// EXTERNAL DATA
	// ================================================================================

	// 言語データセット
	public class LanguageInfo
	{
	    public SystemLanguage systemLanguage { get; set; }
        /// <summary>
        /// In LANGUAGES, each entry's index equals its position in the array, 0 to 4.
        /// </summary>
        public int index { get; set; }
		public string name { get; set; }
		public string code { get; set; }
	}
    
    /// <summary>
    /// Encrypts and decrypts the save text with a key and IV derived once from constants in the
    /// static constructor, so every run gets the same key and earlier files stay readable.
    /// </summary>
    private static class Enc
    {
        // パスワード
        private const string PASS = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        // ソルト
        private const string SALT = "ENCRYPTION_SALT_PLACEHOLDER";

        //RijndaelManagedオブジェクトの作成

        static RijndaelManaged rijndael = new RijndaelManaged();

        static Enc()
        {
            byte[] key, iv;
            // RijndaelManaged defaults to a 256-bit key and a 128-bit block, so 32 key bytes and
            // 16 IV bytes are derived.
            GenerateKeyFromPassword(rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;
        }
 
        //平文（文字列）を暗号化して、Base64文字列にする
        public static string EncryptString(string sourceString)
        {
            byte[] src = System.Text.Encoding.UTF8.GetBytes(sourceString);
            ICryptoTransform enc = rijndael.CreateEncryptor();
            byte[] dest = enc.TransformFinalBlock(src, 0, src.Length);
            enc.Dispose();
            // Base64 turns the ciphertext into text so File.WriteAllText can store it.
            return Convert.ToBase64String(dest);
        }
 
        //Base64文字列を復号化して、平文（文字列）にする
        public static string DecryptString(string sourceString)
        {
            byte[] src = Convert.FromBase64String(sourceString);
            ICryptoTransform enc = rijndael.CreateDecryptor();
            byte[] dest = enc.TransformFinalBlock(src, 0, src.Length);
            enc.Dispose();
            return System.Text.Encoding.UTF8.GetString(dest);
        }
 
        //パスワードから共有キーと初期化ベクタを生成する
        static void GenerateKeyFromPassword(int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            byte[] salt = System.Text.Encoding.UTF8.GetBytes(SALT);
            // Swaps salt bytes 3 with 7 and 5 with 11 before derivation. The salt needs at least
            // 12 bytes, and changing these pairs changes the key, so existing saves could no
            // longer be read.
            int[,] sarray = new int[,] { { 3, 7 }, { 5, 11 } };
            for (int i = 0; i < sarray.GetLength(0); i++)
            {
                byte s = salt[sarray[i, 0]];
                salt[sarray[i, 0]] = salt[sarray[i, 1]];
                salt[sarray[i, 1]] = s;
            }
            Rfc2898DeriveBytes deriveBytes =
                new Rfc2898DeriveBytes(PASS, salt);
            deriveBytes.IterationCount = 829;
            // Key and IV come from consecutive GetBytes calls on one instance, so the IV is the
            // next part of the derived stream and must stay second.
            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
    }
}
