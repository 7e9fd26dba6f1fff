/*
 * Lists the three lanes: Left is zero, Center is one and Right is two.
 */
using DG.Tweening;
using UnityEngine;

public enum LaneType
{
	Left = 0,
	Center,
	Right,
}
