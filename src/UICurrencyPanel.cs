/*
 * Binds a Text to the soft or hard currency amount chosen in the inspector and updates it whenever
 * the amount changes. Any other currency type leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using SynoNix;
using UniRx;

public class UICurrencyPanel : MonoBehaviour
{
	[SerializeField]
	private Text text;

	[SerializeField]
	private CurrencyType CurrencyType;


	protected void Start() {
		if( CurrencyType == CurrencyType.Soft ) {
			CurrencyManager.Instance.SoftCurrencyAmount.SubscribeToText(text).AddTo(this);
		}
        else if (CurrencyType == CurrencyType.Hard)
	    {
			CurrencyManager.Instance.HardCurrencyAmount.SubscribeToText(text).AddTo(this);
	    }

	}
}
