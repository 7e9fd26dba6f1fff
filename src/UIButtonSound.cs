using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Automatically play a small sound when button is pressed.
/// (useful to quickly add sound to miliars of existing UIs)
/// </summary>
/// 
[RequireComponent( typeof(Button) )]
public class UIButtonSound : MonoBehaviour
{
	[SerializeField]
	private AudioData.ButtonSfxType type;
	
	[SerializeField]
	private AudioClip customAudioClip;


	/// <summary>
	/// Every click plays the sound alongside the button's other listeners.
	/// </summary>
	protected void Awake() {
		GetComponent<Button>().OnClickAsObservable().Subscribe(_ => PlayAudio());
	}

	
	private void PlayAudio() {

		AudioClip audio_clip = GetAudioClip();

		CanvasManager.Instance.PlaySfx( audio_clip );
	}


	private AudioClip GetAudioClip() {

		// A custom clip, when assigned, overrides the shared clip for the chosen type.
		return (customAudioClip == null) ? AudioManager.Instance.Data.GetButtonAudio(type) : customAudioClip;
	}
}
