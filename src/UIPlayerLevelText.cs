/*
 * Keeps this object's Text showing the player level for as long as the object lives.
 */
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UIPlayerLevelText : MonoBehaviour
{
	public void Start() {
		PlayerProgressionManager.Instance.PlayerLevel
			.SubscribeToText( GetComponent<Text>() )
			.AddTo(this);
	}
}
