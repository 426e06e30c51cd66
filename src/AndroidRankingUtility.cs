using System;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Android用のランキングUtility
/// </summary>
public static class AndroidRankingUtility
{
	#region -Public

	/// <summary>
	/// 認証開始
	/// </summary>
	/// <param name="callBack">認証完了時コールバック</param>
	public static void Auth(Action<bool> callBack = null)
	{
		if (callBack == null) {
			callBack = success => Debug.Log(success ? "認証成功" : "認証失敗");
		}

		// The handlers are taken off before they are added, so repeated Auth calls do not stack
		// them on the same events.
		GooglePlayManager.ActionScoreSubmited -= ReportScoreCallBack;
		GooglePlayManager.ActionScoreSubmited += ReportScoreCallBack;
		GooglePlayManager.ActionAchievementUpdated -= ReportProgressCallBack;
		GooglePlayManager.ActionAchievementUpdated += ReportProgressCallBack;

		// 認証結果受信イベント
		GooglePlayConnection.ActionConnectionResultReceived += result => callBack(result.IsSuccess);

		// 認証開始
		Singleton<GooglePlayConnection>.Instance.Connect();
	}

	/// <summary>
	/// リーダーボード表示
	/// </summary>
	public static void ShowLeaderboardUI()
	{
		Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
	}

	/// <summary>
	/// スコア送信
	/// </summary>
	/// <param name="leaderboardID">Leaderboard I d.</param>
	/// <param name="score">Score.</param>
	/// <param name="callBack">送信完了時コールバック</param>
	public static void ReportScore(string leaderboardID, long score, Action<bool> callBack = null)
	{
		// A null callback becomes a logging one. Only the latest callback is kept, so a result
		// goes to whichever ReportScore call ran last.
		if (callBack == null){
			callBack = success => Debug.Log(success ? "スコア送信成功" : "スコア送信失敗");
		}
		// コールバック処理を保持
		_reportScoreCallBack = callBack;
		// スコアの送信開始
		Singleton<GooglePlayManager>.Instance.SubmitScoreById(leaderboardID, score, string.Empty);
	}
	/// <summary>
	/// スコア送信のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	private static void ReportScoreCallBack(GP_LeaderboardResult result)
	{
		// 保持していたコールバックを呼び出す
		_reportScoreCallBack(result.IsSucceeded);
	}

	/// <summary>
	/// 実績一覧表示
	/// </summary>
	public static void ShowAchievementsUI()
	{
		Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
	}

	/// <summary>
	/// 進捗状況送信
	/// </summary>
	/// <param name="achievementKey">実績を識別するキー</param>
	/// <param name="callBack">送信完了時コールバック</param>
	public static void ReportProgress(string achievementKey, Action<bool> callBack = null)
	{
		// As with scores, a newer call replaces the stored progress callback before an earlier
		// result arrives.
		if (callBack == null) {
			callBack = success => Debug.Log(success ? "進捗送信成功" : "進捗送信失敗");
		}
		// コールバック処理を保持
		_reportProgressCallBack = callBack;
		// 進捗状況送信を開始
		Singleton<GooglePlayManager>.Instance.UnlockAchievementById(achievementKey);
	}
	/// <summary>
	/// 進捗状況送信のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	private static void ReportProgressCallBack(GP_AchievementResult result)
	{
		// 保持していたコールバックを呼び出す
		_reportProgressCallBack(result.IsSucceeded);
	}

	#endregion -Public

	#region -Private

	/// <summary>
	/// 送信完了時コールバック（スコア）
	/// </summary>
	private static Action<bool> _reportScoreCallBack;
	/// <summary>
	/// 送信完了時コールバック(進捗)
	/// </summary>
	private static Action<bool> _reportProgressCallBack;

	#endregion -Private

}
