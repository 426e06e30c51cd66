/*
 * Keeps one scene switcher across loads. LoadAsyncLevel starts a load whose activation is held
 * until a caller sets async.allowSceneActivation to true, while LoadLevel waits interval seconds
 * in a coroutine and then loads at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// シーンの切り替えを行うシングルトンクラス
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	//読み込み中のシーン(allowSceneActivationをtrueにすると切り替わる)
	public AsyncOperation async;

	public void Awake()
	{
		if (this != SingletonMonoBehaviour<FadeManager>.Instance) {
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	//裏で読み込みを始める(フェードインが終わったらallowSceneActivationで切り替える)
	public void LoadAsyncLevel(string scene)
	{
		async = SceneManager.LoadSceneAsync(scene);
		async.allowSceneActivation = false;
	}

	//interval秒待ってからシーンを切り替える
	public void LoadLevel(string scene, float interval)
	{
		StartCoroutine(loadLevelCoroutine(scene, interval));
	}

	private IEnumerator loadLevelCoroutine(string scene, float interval)
	{
		// WaitForSeconds runs on scaled time, so a timeScale of 0 holds the switch.
		yield return new WaitForSeconds(interval);
		SceneManager.LoadScene(scene);
	}
}
