/*
 * Component whose Start method has an empty body.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeVehicule : MonoBehaviour {
	void Start () {
		
	}
}
