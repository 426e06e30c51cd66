/*
 * Holds the lookup tables between in-game ranking and achievement kinds and the string IDs sent to
 * Google Play. RankingManager indexes RANKINGY_KEY_DICT and ACHIEVEMENT_KEY_DICT with the enum
 * value it is given, so each enum member needs an entry there or the lookup throws
 * KeyNotFoundException. RANKINGY_KEY_ORG_DICT goes the other way, from a name string back to a
 * RankingType.
 */
using System.Collections.Generic;

public static class Config
{
	/// <summary>
	/// There are fifteen members: two totals and thirteen per-character heart rankings. Any member
	/// added here needs an entry in both ranking dictionaries below.
	/// </summary>
	public enum RankingType {
        total_fish,
        total_heart,
        character_heart_kurota,
        character_heart_kaiojisan,
        character_heart_tsuruppa,
        character_heart_mashiro,
        character_heart_lily,
        character_heart_coco,
        character_heart_milo,
        character_heart_tony,
        character_heart_reo,
        character_heart_moca,
        character_heart_mike,
        character_heart_lemonouji,
        character_heart_mekakurota
    }

    /// <summary>
    /// Each key is spelled exactly like its enum member. Reading an unknown string with the indexer
    /// throws KeyNotFoundException, while TryGetValue returns false.
    /// </summary>
    public static readonly Dictionary<string, RankingType> RANKINGY_KEY_ORG_DICT = new Dictionary<string, RankingType>()
    {
        {"total_fish", RankingType.total_fish},
        {"total_heart", RankingType.total_heart},
        {"character_heart_kurota", RankingType.character_heart_kurota},
        {"character_heart_kaiojisan", RankingType.character_heart_kaiojisan},
        {"character_heart_tsuruppa", RankingType.character_heart_tsuruppa},
        {"character_heart_mashiro", RankingType.character_heart_mashiro},
        {"character_heart_lily", RankingType.character_heart_lily},
        {"character_heart_coco", RankingType.character_heart_coco},
        {"character_heart_milo", RankingType.character_heart_milo},
        {"character_heart_tony", RankingType.character_heart_tony},
        {"character_heart_reo", RankingType.character_heart_reo},
        {"character_heart_moca", RankingType.character_heart_moca},
        {"character_heart_mike", RankingType.character_heart_mike},
        {"character_heart_lemonouji", RankingType.character_heart_lemonouji},
        {"character_heart_mekakurota", RankingType.character_heart_mekakurota}
    };

    /// <summary>
    /// Google Play用リーダーボードIDと、ゲーム内ランキング種類のマッピング用辞書
    /// </summary>
    public static readonly Dictionary<RankingType, string> RANKINGY_KEY_DICT = new Dictionary<RankingType, string>()
	{
	    {RankingType.total_fish, "LEADERBOARD_ID_TOTAL_FISH"},
	    {RankingType.total_heart, "LEADERBOARD_ID_TOTAL_HEART"},
	    {RankingType.character_heart_kurota, "LEADERBOARD_ID_HEART_KUROTA"},
	    {RankingType.character_heart_kaiojisan, "LEADERBOARD_ID_HEART_KAIOJISAN"},
	    {RankingType.character_heart_tsuruppa, "LEADERBOARD_ID_HEART_TSURUPPA"},
	    {RankingType.character_heart_mashiro, "LEADERBOARD_ID_HEART_MASHIRO"},
	    {RankingType.character_heart_lily, "LEADERBOARD_ID_HEART_LILY"},
	    {RankingType.character_heart_coco, "LEADERBOARD_ID_HEART_COCO"},
	    {RankingType.character_heart_milo, "LEADERBOARD_ID_HEART_MILO"},
	    {RankingType.character_heart_tony, "LEADERBOARD_ID_HEART_TONY"},
	    {RankingType.character_heart_reo, "LEADERBOARD_ID_HEART_REO"},
	    {RankingType.character_heart_moca, "LEADERBOARD_ID_HEART_MOCA"},
	    {RankingType.character_heart_mike, "LEADERBOARD_ID_HEART_MIKE"},
	    {RankingType.character_heart_lemonouji, "LEADERBOARD_ID_HEART_LEMONOUJI"},
	    {RankingType.character_heart_mekakurota, "LEADERBOARD_ID_HEART_MEKAKUROTA"}
	};

    /// <summary>
    /// Android用アチーブメントIDと、ゲーム内実績種類のマッピング用辞書
    /// </summary>
    public static readonly Dictionary<AchievementType, string> ACHIEVEMENT_KEY_DICT = new Dictionary<AchievementType, string>()
    {
        {AchievementType.Achievement1, "ここにAndroidのアチーブメントID1"},
        {AchievementType.Achievement2, "ここにAndroidのアチーブメントID2"},
        {AchievementType.Achievement3, "ここにAndroidのアチーブメントID3"},
        {AchievementType.Achievement4, "ここにAndroidのアチーブメントID4"},
        {AchievementType.Achievement5, "ここにAndroidのアチーブメントID5"}
    };

    /// <summary>
    /// ゲーム内実績種類
    /// </summary>
    public enum AchievementType
    {
        /// <summary>
        /// Each of the five members has an ID in ACHIEVEMENT_KEY_DICT, which
        /// RankingManager.ReportProgress reads by indexer.
        /// </summary>
        Achievement1,
        Achievement2,
        Achievement3,
        Achievement4,
        Achievement5
    }
}
