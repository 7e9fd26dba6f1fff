/*
 * Switches one star image between the filled, empty and lock sprites set in the inspector; the
 * star panel chooses which one each level gets.
 */
using UnityEngine;
using SynoNix;
using UnityEngine.UI;

public class UIStorePanelElementItemStar : MonoBehaviour
{
	[SerializeField]
	private Image image;
	
	[SerializeField]
	private Sprite starSprite;

	[SerializeField]
	private Sprite emptySprite;

	[SerializeField]
	private Sprite lockSprite;


	public void ShowStar() {
		image.sprite = starSprite;
	}

	public void ShowEmpty() {
		image.sprite = emptySprite;
	}

	public void ShowLock() {
		image.sprite = lockSprite;
	}
}
