using UnityEngine;

/// <summary>
/// 배경 음악. 한 번에 한 곡을 AudioSource 하나로 반복해서 튼다.
/// PlayMusic 은 fFadeTime 동안 fVolume 까지 키우고, StopMusic 은 지금 곡이 그 곡일 때 fFadeTime 동안 줄여 멈춘다.
/// 설정의 배경음 끄기(UseBGM)는 SetMute 로 받는다.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
	public const string MusicPath = "Sound/";

	private AudioSource Source;

	private string CurrentMusic = string.Empty;

	// 페이드: 시작 볼륨에서 끝 볼륨까지 fFadeDuration 동안.
	private float fFadeFrom;
	private float fFadeTo;
	private float fFadeStartTime;
	private float fFadeDuration;
	private bool bFading = false;
	private bool bStopAfterFade = false;

	public string currentMusic
	{
		get { return CurrentMusic; }
	}

	public float volume
	{
		get { return Source.volume; }
	}

	public bool IsPlaying
	{
		get { return Source.isPlaying; }
	}

	public override void Init()
	{
		DontDestroyOnLoad(gameObject);

		Source = gameObject.AddComponent<AudioSource>();
		Source.loop = true;

		Source.mute = PlayerPrefs.HasKey("UseBGM") && PlayerPrefs.GetInt("UseBGM") == 0;
	}

	public void PlayMusic(string musicName, float fFadeTime = 0f, float fVolume = 1f)
	{
		if (string.IsNullOrEmpty(musicName))
			return;

		// 같은 곡이 나오고 있으면 이어서 튼다.
		if (CurrentMusic == musicName && Source.isPlaying && bStopAfterFade == false)
		{
			StartFade(Source.volume, fVolume, fFadeTime, false);
			return;
		}

		AudioClip clip = Resources.Load(MusicPath + musicName, typeof(AudioClip)) as AudioClip;
		if (clip == null)
			return;

		CurrentMusic = musicName;
		Source.clip = clip;
		Source.volume = (fFadeTime > 0f) ? 0f : fVolume;
		Source.Play();

		StartFade(Source.volume, fVolume, fFadeTime, false);
	}

	public void StopMusic(string musicName, float fFadeTime = 0f)
	{
		if (CurrentMusic != musicName)
			return;

		StartFade(Source.volume, 0f, fFadeTime, true);
	}

	public void SetMute(bool bInMute)
	{
		Source.mute = bInMute;
	}

	private void StartFade(float fFrom, float fTo, float fDuration, bool bStop)
	{
		bStopAfterFade = bStop;
		if (fDuration <= 0f)
		{
			bFading = false;
			EndFade(fTo);
			return;
		}

		fFadeFrom = fFrom;
		fFadeTo = fTo;
		fFadeStartTime = Time.realtimeSinceStartup;
		fFadeDuration = fDuration;
		bFading = true;
	}

	private void EndFade(float fVolume)
	{
		Source.volume = fVolume;
		if (bStopAfterFade)
		{
			bStopAfterFade = false;
			Source.Stop();
			CurrentMusic = string.Empty;
		}
	}

	void Update()
	{
		if (bFading == false)
			return;

		float t = (Time.realtimeSinceStartup - fFadeStartTime) / fFadeDuration;
		if (t >= 1f)
		{
			bFading = false;
			EndFade(fFadeTo);
			return;
		}
		Source.volume = Mathf.Lerp(fFadeFrom, fFadeTo, t);
	}
}
