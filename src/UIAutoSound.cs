using UnityEngine;

/// <summary>
/// Automatically play a small sound when the object starts.
/// </summary>

public class UIAutoSound : MonoBehaviour
{
    [SerializeField]
    private AudioClip audioClip;


	/// <summary>
	/// Plays once on the first activation; later re-enables do not replay it.
	/// </summary>
	protected void Start() {
        CanvasManager.Instance.PlaySfx( audioClip );
	}
}
