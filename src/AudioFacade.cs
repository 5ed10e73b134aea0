using UnityEngine;

/// <summary>
/// Plays sounds and the music. Music volume changes fade in unscaled time, so they go on while
/// the game is paused.
/// </summary>
public class AudioFacade : MonoBehaviour
{
	static AudioFacade _instance;

	AudioSource _music;
	float _musicVolume = 1f;
	float _volume = 1f;
	float _targetVolume = 1f;
	float _fadeTime;
	float _delay;
	float _dipTime;
	float _volumeBeforeDip;
	bool _stopWhenSilent;

	public static AudioFacade Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AudioFacade");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<AudioFacade>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// A sound that does not exist still gives a source, with a warning. One that does not loop
	/// goes after a while.
	/// </summary>
	public AudioSource PlaySound(string name, Transform parent = null, float volume = 1f, float delay = 0f, bool loop = false)
	{
		AudioClip clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;
		if (clip == null)
		{
			Debug.LogWarning("AudioFacade: no sound '" + name + "'");
		}

		GameObject go = new GameObject("Sound " + name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}

		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.loop = loop;
		source.Play();

		if (!loop)
		{
			go.AddComponent<TimedDestroyer>().startTimer(delay + 2f);
		}
		return source;
	}

	public void StartMusic(string name, float fade, bool loop, float volume)
	{
		StopMusic(0f);
		_music = PlaySound(name, transform, volume, 0f, loop);
		_musicVolume = volume;
		_volume = fade > 0f ? 0f : 1f;
		SetMusicVol(1f, fade);
	}

	/// <summary>
	/// Fades the music to the volume (a part of the music's own) over fadeTime, after delay.
	/// </summary>
	public void SetMusicVol(float volume, float fadeTime = 0f, float delay = 0f)
	{
		_targetVolume = volume;
		_fadeTime = fadeTime;
		_delay = delay;
		_dipTime = 0f;
		_stopWhenSilent = false;
	}

	/// <summary>
	/// Fades the music to the volume over fadeTime, holds it there for holdTime, then fades back.
	/// </summary>
	public void DipMusic(float volume, float fadeTime = 0f, float holdTime = 0f)
	{
		float before = _dipTime > 0f ? _volumeBeforeDip : _targetVolume;
		SetMusicVol(volume, fadeTime);
		_volumeBeforeDip = before;
		_dipTime = fadeTime + holdTime;
	}

	public void StopMusic(float fade)
	{
		if (_music == null)
		{
			return;
		}

		if (fade <= 0f)
		{
			Destroy(_music.gameObject);
			_music = null;
			return;
		}

		SetMusicVol(0f, fade);
		_stopWhenSilent = true;
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;

		if (_delay > 0f)
		{
			_delay -= dt;
		}
		else
		{
			float step = _fadeTime > 0f ? dt / _fadeTime : 1f;
			_volume = _volume < _targetVolume ? Mathf.Min(_volume + step, _targetVolume) : Mathf.Max(_volume - step, _targetVolume);
		}

		if (_dipTime > 0f)
		{
			_dipTime -= dt;
			if (_dipTime <= 0f)
			{
				SetMusicVol(_volumeBeforeDip, _fadeTime);
			}
		}

		if (_music != null)
		{
			_music.volume = _musicVolume * _volume;
			if (_stopWhenSilent && _volume == 0f)
			{
				StopMusic(0f);
			}
		}
	}
}
