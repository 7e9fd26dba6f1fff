using UnityEngine;

/// <summary>
/// A HUD sub-panel that is shown and hidden by switching its GameObject on and off.
/// </summary>
public class UICanvasPanel : MonoBehaviour
{
	private bool isVisible;

	public bool IsVisible
	{
		get { return isVisible; }
	}

	protected virtual void Awake()
	{
		// Awake runs only once the object is active, so a panel left hidden in its prefab stays
		// counted as hidden until it is first shown.
		isVisible = gameObject.activeSelf;
	}

	public virtual void Show()
	{
		isVisible = true;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		isVisible = false;
		gameObject.SetActive(false);
	}
}
