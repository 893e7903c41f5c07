using UnityEngine;

/// The menus' music, on an AudioSource kept across scenes: it plays while music is on.
[RequireComponent(typeof(AudioSource))]
public class MusicContainer : MonoBehaviour
{
	static MusicContainer _instance;
	bool _wanted;

	void Awake()
	{
		_instance = this;
		audio.loop = true;
		Framework.Music.PauseChanged += PauseChanged;
	}

	void OnDestroy()
	{
		Framework.Music.PauseChanged -= PauseChanged;
	}

	void PauseChanged(bool paused)
	{
		if (paused) audio.Stop();
		else if (_wanted && !audio.isPlaying) audio.Play();
	}

	public static void PlayMusic()
	{
		if (_instance == null) return;
		_instance._wanted = true;
		_instance.PauseChanged(Framework.Music.Pause);
	}

	public static void StopMusic()
	{
		if (_instance == null) return;
		_instance._wanted = false;
		_instance.audio.Stop();
	}
}
