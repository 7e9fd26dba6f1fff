// Stand-in for UnityEngine's AudioSource and AudioClip: the source records every clip it plays; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public static AudioClip Create(string name, int length_samples, int channels, int frequency, bool stream)
		{
			// stream is ignored and no sample data is kept, unlike Unity's clip.
			return new AudioClip { name = name, samples = length_samples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)length_samples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private float m_Pitch = 1f;
		[SerializeField] private bool m_Loop;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_PlayOnAwake = true;
		private List<AudioClip> played;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isPlaying { get; private set; }

		// Every clip started by Play or PlayOneShot, in order.
		public List<AudioClip> Played { get { return played ?? (played = new List<AudioClip>()); } }

		public void Play()
		{
			// isPlaying stays true until Stop or Pause; in Unity it turns false when a clip that
			// does not loop ends.
			isPlaying = m_Clip != null;
			Played.Add(m_Clip);
		}

		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = m_Clip != null; }

		public void PlayOneShot(AudioClip clip, float volume_scale = 1f)
		{
			Played.Add(clip);
		}
	}
}
