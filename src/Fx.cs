/*
 * A sound and visual effect whose configured duration other code reads through LifeSpan. On Start
 * it schedules its own destruction when allowed and plays a random clip on the first AudioSource.
 * When looping with one source, it either loops that clip or chains random clips in a coroutine.
 * Enabling replays play-on-awake sources, disabling stops every source, and Pause and Play only
 * change volume.
 */
using SynoNix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Fx : MonoBehaviour
{
	[SerializeField]
	float fxDuration;

	[Header("Audio")]
	[SerializeField]
	AudioClip[] audioClips;

	[SerializeField]
	bool loopAudio;
	AudioSource[] audioSources;

	[SerializeField]
	bool canBeDestroyed = true;

	public float PitchMultiplier
	{
		get;
		set;
	}

	public float LifeSpan { get { return fxDuration; } }

	void Awake()
	{
		audioSources = GetComponents<AudioSource>();
	}

	void Start()
	{
		// A zero duration, or canBeDestroyed set to false, keeps the object alive after it plays.
		if (fxDuration > 0f && canBeDestroyed)
		{
			Destroy(gameObject, fxDuration);
		}

		if (audioClips.Length > 0 && audioSources.Length > 0)
		{
			audioSources[0].clip = audioClips.GetRandomItem();
			audioSources[0].Play();
		}

		// Several clips chain in random order, while a single clip just uses the source's own loop
		// flag.
		if (loopAudio && audioSources.Length == 1)
		{
			if (audioClips.Length > 1)
			{
				StartCoroutine(LoopAudioRoutine());
			}
			else
			{
				audioSources[0].loop = true;
			}
		}
	}

	protected void OnEnable()
	{
		for (int i = 0; i < audioSources.Length; ++i)
		{
			if (audioSources[i].playOnAwake)
			{
				audioSources[i].Play();
			}
		}
	}

	protected void OnDisable()
	{
		for (int i = 0; i < audioSources.Length; ++i)
		{
			audioSources[i].Stop();
		}
	}

	public void Pause()
	{
		foreach (var audio_source in audioSources)
		{
			// Silences rather than stops, so playback keeps its position.
			audio_source.volume = 0f;
		}
	}

	public void Play()
	{
		foreach (var audio_source in audioSources)
		{
			audio_source.volume = 1f;
		}
	}

	IEnumerator LoopAudioRoutine()
	{
		// The clip Start played comes first.
		yield return new WaitForSeconds(audioSources[0].clip.length);
		while (true)
		{
			AudioClip audio_clip = audioClips.GetRandomItem();
			audioSources[0].PlayOneShot(audio_clip);
			yield return new WaitForSeconds(audio_clip.length);
		}
	}
}
