/*
 * Plays looping music on one AudioSource and effects on a growing pool of AudioSources, all on one
 * object that survives scene loads, loading clips by name from Resources. Awake reads the saved
 * volumes and writes them back at once, so both keys exist afterwards; the setters change the
 * sources but save nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// BGMとSEを鳴らすシングルトンクラス
/// 音はResources/Audio/BGM/とResources/Audio/SE/から読み込む
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	private AudioSource bgmSource;
	private List<AudioSource> seSourceList = new List<AudioSource>();

	private float bgmVolume = 1f;
	private float seVolume = 1f;

	public void Awake()
	{
		// An extra copy removes only this component, not its GameObject.
		if (this != SingletonMonoBehaviour<AudioManager>.Instance) {
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);

		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;

		//設定画面で保存した音量（まだ無ければ最大で保存する。設定画面はこの値を読む）
		if (ObscuredPrefs.HasKey("volume_bgm")) bgmVolume = ObscuredPrefs.GetFloat("volume_bgm");
		if (ObscuredPrefs.HasKey("volume_se")) seVolume = ObscuredPrefs.GetFloat("volume_se");
		ObscuredPrefs.SetFloat("volume_bgm", bgmVolume);
		ObscuredPrefs.SetFloat("volume_se", seVolume);
	}

	public void PlayBGM(string bgmName)
	{
		bgmSource.clip = Resources.Load<AudioClip>("Audio/BGM/" + bgmName);
		bgmSource.volume = bgmVolume;
		bgmSource.Play();
	}

	public void StopBGM()
	{
		bgmSource.Stop();
	}

	public void PlaySE(string seName)
	{
		PlaySE(seName, false, false);
	}

	//loop:繰り返し鳴らす　alone:鳴っているSEを止めてから鳴らす
	public void PlaySE(string seName, bool loop, bool alone)
	{
		if (alone) StopSE();

		// Idle or non-looping sources are reused, so an effect still playing can be cut off by the
		// next one; only playing loops force a new source, and none is ever removed.
		AudioSource seSource = seSourceList.Find(source => !source.isPlaying || !source.loop);
		if (seSource == null) {
			seSource = gameObject.AddComponent<AudioSource>();
			seSourceList.Add(seSource);
		}
		seSource.clip = Resources.Load<AudioClip>("Audio/SE/" + seName);
		seSource.loop = loop;
		seSource.volume = seVolume;
		seSource.Play();
	}

	public void StopSE()
	{
		foreach (AudioSource seSource in seSourceList) {
			seSource.Stop();
		}
	}

	public void SetBGMVolume(float volume)
	{
		bgmVolume = volume;
		bgmSource.volume = volume;
	}

	public void SetSEVolume(float volume)
	{
		seVolume = volume;
		foreach (AudioSource seSource in seSourceList) {
			seSource.volume = volume;
		}
	}
}
