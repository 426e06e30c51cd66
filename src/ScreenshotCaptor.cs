/*
 * Saves a screenshot under persistentDataPath and then runs the callback. It must be started as a
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// スクリーンショット専用クラス
/// </summary>
public static class ScreenshotCaptor
{
	public static IEnumerator Capture(string imageName = "image.png", Action callback = null)
	{
        string imagePath = Path.Combine(Application.persistentDataPath, imageName);
        // すでに画像があれば削除しておく
        File.Delete(imagePath);
        // スクリーンショット
        UnityEngine.Application.CaptureScreenshot(imageName);

		// The old file was deleted first, so File.Exists only turns true for the new capture. The
		// loop polls once per frame, adding deltaTime, for at most 5 seconds.
		float latency = 0;
		float latencyLimit = 5f;
		while (latency < latencyLimit) {
            if (File.Exists(imagePath)) {
                break;
            }
			latency += Time.deltaTime;
			yield return null;
		}
        if (latency >= latencyLimit) {
            Debug.LogWarning("待機時間が上限に達しました！正常にスクリーンショットが保存できていません！");
        }

		// The callback runs even after a timeout.
		if (callback != null) {
			callback();
		}
	}
}
