/*
 * Shows the egg box count on this object's Text as "x" followed by the number, so 3 shows "x3",
 * until the object is destroyed. If there is no Text, it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UIEggBoxCountText : MonoBehaviour
{
	public void Awake() {
		Text egg_box_count_text = GetComponent<Text>();

		if (egg_box_count_text != null) {
			PlayerProgressionManager.Instance.EggBoxCount
				.TakeUntilDestroy(this)
				.Subscribe(count => {
						egg_box_count_text.text = string.Format("x{0}", count);
					});
		}
	}
}
