/*
 * The vehicle the player rides. AttachPlayer moves the trolley to the player, stops the player's
 * tweens and parents the player to the attach point. DetachPlayer puts the player at the trolley's
 * position and unparents it. Both then wait WaitTime, so callers can yield on them.
 * ChangeLaneMeshRotation plays a roll tween, ToggleVisibility sets the alpha of the materials
 * cached in Awake, and PlayAudio plays the optional AudioSource that DetachPlayer stops.
 */
using System.Collections;
using DG.Tweening;
using SynoNix;
using UnityEngine;

public class Trolley : MonoBehaviour {
	[SerializeField] private Transform playerAttachTransform;
	[SerializeField] private float WaitTime = 0.75f;
	[SerializeField] private float laneChangeTime = 0.5f;
	[SerializeField] private float changeLaneMaxRollAngle = 40f;
	[SerializeField] private float changeLaneRollTweenDurationMultiplier = 0.4f;
	[SerializeField] private bool enableDownAction;
	[SerializeField] private bool enableUpAction;
	[SerializeField] private bool handlesChangeLaneMeshRotation;

	public bool EnableDownAction { get { return enableDownAction; } }
	public bool EnableUpAction { get { return enableUpAction; } }
	public bool HandlesChangeLaneMeshRotation { get { return handlesChangeLaneMeshRotation; } }

	private Material[] materials;
	private Sequence changeLaneRotationSequence;
	private AudioSource audioSource;

	public void Awake() {
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
		materials = new Material[renderers.Length];
		// Renderer.material gives each renderer its own material instance, so ToggleVisibility
		// changes this trolley only.
		for (int i = 0; i < renderers.Length; i++) { materials[i] = renderers[i].material; }
		audioSource = GetComponent<AudioSource>();
	}

	public IEnumerator AttachPlayer() {
		transform.position = MainPlayer.Instance.transform.position;
		transform.rotation = Quaternion.identity;
		// Kills tweens still running on the player's transform so none of them moves the player
		// after it becomes a child.
		MainPlayer.Instance.transform.DOKill();
		// Only logs; the reparenting below still runs.
		if (playerAttachTransform == null) { Debug.LogWarning("Trolley - playerAttachTransform is null"); }
		MainPlayer.Instance.transform.SetParent(playerAttachTransform, true, true);
		yield return new WaitForSeconds(WaitTime);
	}

	public void PlayAudio() {
		if (audioSource != null) { audioSource.Play(); }
	}

	public IEnumerator DetachPlayer() {
		MainPlayer.Instance.transform.position = transform.position;
		transform.rotation = Quaternion.identity;
		MainPlayer.Instance.transform.SetParent(null);
		if (audioSource != null) { audioSource.Stop(); }
		yield return new WaitForSeconds(WaitTime);
	}

	public void ChangeLaneMeshRotation(bool is_right) {
		// Sign of the roll: +1 for left and -1 for right, so with the default 40 degrees a right
		// change rolls to -40 and back.
		float maxAngle = 1;
		if (is_right) { maxAngle = -1; }
		// Kills the previous roll so a new lane change starts from the current angle.
		changeLaneRotationSequence.Kill();
		// Each half lasts laneChangeTime times the multiplier: by default 0.5 × 0.4 = 0.2 seconds
		// out and 0.2 seconds back.
		changeLaneRotationSequence = DOTween.Sequence()
			.Append(transform.DORotate(new Vector3(0, 0, changeLaneMaxRollAngle * maxAngle), laneChangeTime * changeLaneRollTweenDurationMultiplier).SetEase(Ease.InQuart))
			.Append(transform.DORotate(new Vector3(0, 0, 0), laneChangeTime * changeLaneRollTweenDurationMultiplier).SetEase(Ease.OutQuart)).Play();
	}

	public void ToggleVisibility(bool is_visible) {
		float alpha = is_visible ? 1 : 0;
		// Sets each color to white with alpha 1 or 0, which replaces any tint the material had.
		foreach (Material mat in materials) { mat.color = new Color(1, 1, 1, alpha); }
	}
}
