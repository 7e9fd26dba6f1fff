/*
 * Rebuilds the star row with one star per level. Levels below the item level are filled, later
 * levels at or past the max available level are locked, and the rest are empty. For example, level
 * 1 with 4 levels and a max of 3 gives star, empty, empty, lock.
 */
using UnityEngine;
using SynoNix;

public class UIStorePanelElementItemStarPanel : MonoBehaviour
{
	[SerializeField]
	private UIStorePanelElementItemStar itemStarPrefab;


	public void Initialize(int item_level, int level_count, int max_available_level) {
		transform.DestroyChildren();

		for (int i = 0; i < level_count; ++i) {
			UIStorePanelElementItemStar star = GameObject.Instantiate(itemStarPrefab);
			star.transform.SetParent(transform, false);

			if (i < item_level) {
				star.ShowStar();
			}
			else if (i >= max_available_level) {
				star.ShowLock();
			}
			else {
				star.ShowEmpty();
			}
		}
	}
}
