/*
 * Forwards leaderboard and achievement requests to AndroidRankingUtility and keeps the sign-in
 * result in _isLogin. Score and progress reports are dropped while signed out. Opening either UI
 * while signed out starts sign-in instead, and the user must request the UI again afterwards.
 */
using System;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// ランキング管理マネージャー
/// 
/// Android用のランキング処理へ中継する
/// </summary>
public class RankingManager : SingletonMonoBehaviour<RankingManager>
{
    /// <summary>
    /// Both events start with empty handlers, so invoking them never hits null.
    /// </summary>
    public event Action<bool> ReportScoreCallBack = a => { };
    public event Action<bool> ReportProgressCallBack = a => { };
    /// <summary>
    /// 認証状態保持用プロパティ
    /// </summary>
    private bool _isLogin;

    private void Awake()
	{
		// A duplicate destroys its whole GameObject, so only the first instance signs in.
		if (this != Instance) {
            Destroy(gameObject);
        }else{
            DontDestroyOnLoad(gameObject);
            Auth();
        }
	}
    /// <summary>
    /// 認証
    /// </summary>
    void Auth()
    {
        Action<bool> callBack = (success)=>{
            _isLogin = success;
            Debug.Log(success ? "ログイン成功" : "ログイン失敗");
        };
        AndroidRankingUtility.Auth(callBack);
    }
    #region -Public

    /// <summary>
    /// 認証されていないなら認証開始
    /// </summary>
    /// <returns>true：認証開始　false：認証済</returns>
    private bool AuthIfNeeded()
    {
        // When this returns true, callers return at once, because sign-in finishes asynchronously
        // and _isLogin is not yet set.
        if (!_isLogin) {
            Auth();
            return true;
        }
        return false;
    }

    /// <summary>
    /// リーダーボード表示
    /// </summary>
    public void ShowLeaderboardUI()
    {
        if (AuthIfNeeded()) {
            return;
        }
        Debug.Log("ShowLeaderboardUI");
        AndroidRankingUtility.ShowLeaderboardUI();
    }

    /// <summary>
    /// スコア送信
    /// </summary>
    /// <param name="rankingType">ランキングタイプ</param>
    /// <param name="score">スコア</param>
    public void ReportScore(Config.RankingType rankingType, long score)
    {
        // Scores sent while signed out are dropped and no sign-in is started.
        if(!_isLogin){
            return;
        }
        string leaderboardID = Config.RANKINGY_KEY_DICT[rankingType];
        Debug.Log(leaderboardID+"に"+score+"を送信");
        // The event is passed as its current delegate, so handlers added after this call are not
        // told about this submission.
        AndroidRankingUtility.ReportScore(leaderboardID,score,ReportScoreCallBack);
    }

    /// <summary>
    /// 実績一覧表示
    /// </summary>
    public void ShowAchievementsUI()
    {
        if (AuthIfNeeded()) {
            return;
        }
        Debug.Log("ShowAchievementsUI");
        AndroidRankingUtility.ShowAchievementsUI();
    }

    /// <summary>
    /// 進捗状況送信
    /// </summary>
    /// <param name="achievementType">実績を識別するキー</param>
    /// <param name="percent">パーセント（0～100）</param>
    public void ReportProgress(Config.AchievementType achievementType, float percent)
    {
        if(!_isLogin){
            return;
        }
        string achievementKey = Config.ACHIEVEMENT_KEY_DICT[achievementType];
        // Only 100 or more unlocks the achievement. Lower values report false at once without
        // contacting Google Play.
        if(percent >= 100){
            AndroidRankingUtility.ReportProgress(achievementKey,ReportProgressCallBack);
        }else{
            ReportProgressCallBack(false);
        }
    }

    #endregion -Public
}
