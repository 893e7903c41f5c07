using System;
using UnityEngine;

namespace Framework
{
	/// A clip with the volume it is played at, set in the inspector.
	[Serializable]
	public class AudioClipInfo
	{
		public AudioClip Clip;
		[Range(0, 1)]
		public float Volume = 1;
	}

	public static class AudioSourceExtensions
	{
		public static void PlayOneShot(this AudioSource source, AudioClipInfo info)
		{
			if (source != null && info != null && info.Clip != null)
			{
				source.PlayOneShot(info.Clip, info.Volume);
			}
		}
	}

	/// The game's music switch: while paused (music off, or an ad playing) no music plays.
	public static class Music
	{
		public static event Action<bool> PauseChanged;

		static bool _pause;

		public static bool Pause
		{
			get { return _pause; }
			set
			{
				_pause = value;
				if (PauseChanged != null)
				{
					PauseChanged(value);
				}
			}
		}
	}
}
