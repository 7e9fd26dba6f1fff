/*
 * Shows a message with an OK button and an optional Cancel button. Either button runs its action,
 * if one is given, and then destroys the box. When the cancel button is hidden, the cancel action
 * is never connected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UIMessageBox : MonoBehaviour
{
	[SerializeField]
	private Text contentText;

	[SerializeField]
	private Button okButton;

	[SerializeField]
	private Button cancelButton;

	
	public void Initialize(string content, Action ok_action, bool hide_cancel_button = false, Action cancel_action = null) {
		contentText.text = content;

		okButton.OnClickAsObservable().Subscribe(_ => ExecuteActionAndDestroy(ok_action));

        if (!hide_cancel_button)
        {
            cancelButton.OnClickAsObservable().Subscribe(_ => ExecuteActionAndDestroy(cancel_action));
        }
		else {
			cancelButton.gameObject.SetActive( false );
		}
	}


	private void ExecuteActionAndDestroy(Action action) {
		if (action != null) {
			action();
		}

		// The whole message box object is destroyed, so each Initialize call covers a single use.
		Destroy(gameObject);
	}
}
