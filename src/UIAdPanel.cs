/*
 * Connects the ad panel's buttons to the ad callbacks. The close button reports an error and the
 * debug OK button reports completion. The debug button is shown only in debug builds. Both paths
 * close the top window before they invoke their callback, and a null callback is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UIAdPanel : MonoBehaviour
{
	[SerializeField]
	private Button closeButton;

	[Header("DEBUG")]
	[SerializeField]
	private Button __debugOKButton;


    /// <summary>
    /// Each call adds another subscription to both buttons, so calling it twice makes one click
    /// fire the callback twice.
    /// </summary>
    public void Initialize(System.Action on_completed, System.Action on_error) {
		closeButton.OnClickAsObservable().Subscribe(_ => CloseWindowAndCallAction( on_error ));
		__debugOKButton.OnClickAsObservable().Subscribe(_ => CloseWindowAndCallAction( on_completed ));
		__debugOKButton.gameObject.SetActive( Debug.isDebugBuild );
	}

	private void CloseWindowAndCallAction( System.Action action ) {
		CanvasManager.Instance.CloseLastWindow();

		if (action != null) {
			action();
		}
	}
}
