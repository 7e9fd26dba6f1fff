using DG.Tweening;
using SynoNix;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Overall game phase; Home is the zero default value.
/// </summary>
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
