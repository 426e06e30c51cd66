/*
 * Gives each subclass type one lazily found instance. Instance returns the cached component, else
 * the first active one found in the loaded scenes, else one on a new GameObject named after the
 * type, and calls Init each time it fills the cache.
 */
using UnityEngine;

/// <summary>
/// シーンをまたいで1つだけ存在するMonoBehaviourの基底クラス
/// Instanceは最初に使われた時にシーンから探し、無ければ作る
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null) {
					// 作ったインスタンスのAwakeでもInstanceが呼ばれるが、その時はFindObjectOfTypeで見つかる
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				(instance as SingletonMonoBehaviour<T>).Init();
			}
			return instance;
		}
	}

	//初期化
	protected virtual void Init()
	{
	}
}
