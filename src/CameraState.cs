/*
 * Lists camera modes, with Menu at zero and the other modes counting up in order.
 */
using BitStrap;
using DG.Tweening;
using SynoNix;
using UnityEngine;

public enum CameraState
{
	Menu = 0,
	Follow,
	LookAt,
	Pursuit,
	Flying,
	Free,
}
