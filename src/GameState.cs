/*
 * Lists game flow states, numbered from Home at zero to Paused at six.
 */
using DG.Tweening;
using SynoNix;
using UnityEngine;

public enum GameState
{
	Home = 0,
	Cinematic,
	Running,
	InPursuit,
	Reviving,
	Dead,
	Paused,
}
