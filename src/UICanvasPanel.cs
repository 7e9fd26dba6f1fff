using UnityEngine;

/// <summary>
/// A HUD sub-panel with its own Canvas: shown and hidden by switching the Canvas on and off, so the
/// panel's object stays active and its scripts keep running while hidden.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class UICanvasPanel : MonoBehaviour
{
	private Canvas canvas;

	public bool IsVisible
	{
		get { return canvas.enabled; }
	}

	protected virtual void Awake()
	{
		canvas = GetComponent<Canvas>();
	}

	public virtual void Show()
	{
		canvas.enabled = true;
	}

	public void Hide()
	{
		canvas.enabled = false;
	}
}
