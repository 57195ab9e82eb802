using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 효과음. 이름으로 부르면 Resources 의 "Sound/이름" 클립을 빈 AudioSource 로 튼다.
/// 대상(GameObject)이 있으면 그 위치에서, 없으면 화면(UI) 소리로 낸다.
/// 설정의 효과음 끄기(UseEffectSound)는 SetMute 로 받는다.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public const string SoundPath = "Sound/";

	private Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();
	private List<AudioSource> Sources = new List<AudioSource>();

	private bool bMute = false;

	public bool IsMute
	{
		get { return bMute; }
	}

	public override void Init()
	{
		DontDestroyOnLoad(gameObject);

		bMute = PlayerPrefs.HasKey("UseEffectSound") && PlayerPrefs.GetInt("UseEffectSound") == 0;
	}

	// 효과음을 튼다. 꺼져 있거나 이름이 없으면 아무것도 하지 않는다.
	public void Active(GameObject target, string soundName)
	{
		if (bMute || string.IsNullOrEmpty(soundName))
			return;

		AudioClip clip = GetClip(soundName);
		if (clip == null)
			return;

		AudioSource source = GetFreeSource();
		source.transform.position = (target != null) ? target.transform.position : transform.position;
		source.clip = clip;
		source.loop = false;
		source.Play();
	}

	// 그 효과음이 지금 나고 있는지.
	public bool IsPlayedSound(string soundName)
	{
		for (int i = 0; i < Sources.Count; i++)
		{
			if (Sources[i].isPlaying && Sources[i].clip.name == soundName)
				return true;
		}
		return false;
	}

	public void SetMute(bool bInMute)
	{
		bMute = bInMute;
		if (bMute)
			StopAll();
	}

	// 불러 둔 효과음을 모두 놓는다 (타이틀로 돌아갈 때).
	public void Clear()
	{
		StopAll();
		Clips.Clear();
	}

	private void StopAll()
	{
		for (int i = 0; i < Sources.Count; i++)
			Sources[i].Stop();
	}

	private AudioClip GetClip(string soundName)
	{
		AudioClip clip;
		if (Clips.TryGetValue(soundName, out clip) && clip != null)
			return clip;

		clip = Resources.Load(SoundPath + soundName, typeof(AudioClip)) as AudioClip;
		if (clip != null)
			Clips[soundName] = clip;
		return clip;
	}

	private AudioSource GetFreeSource()
	{
		for (int i = 0; i < Sources.Count; i++)
		{
			if (Sources[i].isPlaying == false)
				return Sources[i];
		}

		GameObject go = new GameObject("SoundSource" + Sources.Count);
		go.transform.parent = transform;
		AudioSource source = go.AddComponent<AudioSource>();
		Sources.Add(source);
		return source;
	}
}
