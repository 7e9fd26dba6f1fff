/*
 * Closes the top window and plays the standard button sound. It runs on a click of this object's
 * Button, or when Escape is pressed in any frame while the component is updating.
 */
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UICloseLastPanelButton : MonoBehaviour
{
	protected void Awake() {
		GetComponent<Button>().OnClickAsObservable().Subscribe(_ => CloseLastWindow());
	}


	/// <summary>
	/// Escape is checked every frame, so this closes a window even when the Button is not clicked.
	/// </summary>
	protected void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			CloseLastWindow();
		}
	}


	private void CloseLastWindow() {
        AudioClip audio_clip = AudioManager.Instance.Data.GetButtonAudio(AudioData.ButtonSfxType.Standard);
		CanvasManager.Instance.PlaySfx(audio_clip);

		CanvasManager.Instance.CloseLastWindow();
	}
}
