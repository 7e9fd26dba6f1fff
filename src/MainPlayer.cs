/*
 * Singleton player component that decides death, keeps item effects and bone-attached props,
 * tracks trolley riding and plays the player's sounds. Callers pass obstacles to TryKill, where
 * reviving, progression rules, invulnerability or an active effect can each cancel the death
 * before movement goes to the dead state and IsAlive clears. Revive waits for the movement's
 * revive coroutine, then grants invulnerability that Update times out while its Fx exists. Reset
 * restores a fresh run: no trolley, props or effects, with input and movement reset.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SynoNix;
using UnityEngine;
using UniRx;

public class MainPlayer : MonoBehaviour
{
	public static MainPlayer Instance { get; private set; }

	public IReadOnlyReactiveProperty<bool> IsAlive { get { return isAlive; } }
	public PlayerMovement Movement { get { return movement; } }
	public PlayerInput Input { get { return input; } }
	public Animator Animator { get { return animator; } }

	public bool IsInTrolley { get; private set; }
	public Trolley Trolley { get; private set; }
	public Transform MovingTransform { get; private set; }

	public IReadOnlyReactiveCollection<ItemEffect> ActiveItemEffects { get { return activeItemEffects; } }

	public bool IsInvulnerable { get { return isInvulnerable; } }
	public bool CanStartEffect
	{
		get
		{
			return !movement.IsReviving;
		}
	}

	[SerializeField]
	private Transform headAttachTransform;
	[SerializeField]
	private Transform leftHandAttachTransform;
	[SerializeField]
	private Transform rightHandAttachTransform;
	[SerializeField]
	private int invulnerableTime = 5;
	[SerializeField]
	private Fx invulnerableFxPrefab;

	[Header("Audio")]
	[SerializeField]
	private AudioClip diedAudioClip;

	private float score;
	private PlayerMovement movement;
	private PlayerInput input;
	private Animator animator;
	/// <summary>
	/// Starts true; only TryKill sets it false, while Revive and Reset set it back to true.
	/// </summary>
	private BoolReactiveProperty isAlive = new BoolReactiveProperty (true);
	private int trolleyLayerIndex;
	private List<PlayerProp> attachedProps = new List<PlayerProp> ();
	/// <summary>
	/// Props hidden by AttachProp with keep_previous_prop, kept until DetachProp with
	/// restore_previous_prop reactivates the first one at the same location.
	/// </summary>
	private List<PlayerProp> hiddenProps = new List<PlayerProp> ();

	private ReactiveCollection<ItemEffect> activeItemEffects;
	private Material[] materials;
	/// <summary>
	/// Holds either the cheat flag or revive invulnerability; Update ends only the latter, by
	/// restoring the cheat value.
	/// </summary>
	private bool isInvulnerable;
	private GameObject shadow;
	private AudioSource audioSource;
	private float invulnerableTimer;
	private Fx invulnerableFxInstance;
	private float characterScale = 1.5f;

	protected void Awake ()
	{
		Instance = this;

		movement = GetComponent<PlayerMovement> ();
		input = GetComponent<PlayerInput> ();
		animator = GetComponentInChildren<Animator> ();
		attachedProps = new List<PlayerProp> ();
		IsInTrolley = false;
		trolleyLayerIndex = animator.GetLayerIndex ("TrolleyLayer");
		MovingTransform = transform;

		isAlive.Value = true;
		activeItemEffects = new ReactiveCollection<ItemEffect> ();
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer> ();
		materials = new Material[renderers.Length];
		for (int i = 0; i < renderers.Length; ++i)
		{
			materials [i] = renderers [i].material;
		}
		// Requires a direct child named Shadow; Find returns null otherwise and .gameObject then
		// throws.
		shadow = transform.Find ("Shadow").gameObject;
		audioSource = GetComponent<AudioSource> ();
	}

	protected void Start()
	{
		isInvulnerable = CheatManager.Instance.Data.InvinciblePlayer;
		GameManager.Instance.State.TakeUntilDestroy(this).Subscribe(OnGameStateUpdated);
	}

	protected void Update ()
	{
		shadow.SetActive (movement.CurrentState.IsGrounded);

		// Only the revive's invulnerability (the one with an Fx) runs out; the cheat's lasts.
		if (isInvulnerable && invulnerableFxInstance != null)
		{
			// Counts scaled seconds since Revive zeroed the timer; with invulnerableTime 5 the
			// protection ends once it reaches 5.
			invulnerableTimer += Time.deltaTime;
			if (invulnerableTimer >= invulnerableTime)
			{
				isInvulnerable = CheatManager.Instance.Data.InvinciblePlayer;
				// A destroyed Fx compares equal to null under Unity's overloaded check, which
				// stops this block from running again.
				Destroy (invulnerableFxInstance.gameObject);
			}
		}
	}
	protected void OnTransformParentChanged()
	{
		// GetComponentInParent searches this object and its ancestors, so becoming a trolley's
		// descendant marks the player as riding it.
		this.Trolley = GetComponentInParent<Trolley> ();
		IsInTrolley = this.Trolley != null;
		animator.SetLayerWeight (trolleyLayerIndex, IsInTrolley ? 1f : 0f);
		// Code that moves the player, such as the revive tweens and ResetLane, uses this
		// transform, so while riding it is the trolley that moves.
		MovingTransform = IsInTrolley ? this.Trolley.transform : transform;
	}

	/// <summary>
	/// Order matters: detach and spawn the Fx, wait for the movement revive, clear effects, then
	/// mark invulnerable and alive before starting the run and zeroing the timer.
	/// </summary>
	public IEnumerator Revive (bool moves_to_end_of_tile, Action start_running_action)
	{
		DetachPlayer ();
		invulnerableFxInstance = Instantiate(invulnerableFxPrefab);
		invulnerableFxInstance.transform.SetParent (transform, true, true, false);
		yield return movement.Revive (moves_to_end_of_tile);
		RemoveAllEffects ();
		isInvulnerable = true;
		isAlive.Value = true;
		start_running_action ();
		invulnerableTimer = 0f;
	}

	public void Reset ()
	{
		// Captured first because DetachPlayer clears the parent, which fires
		// OnTransformParentChanged and nulls Trolley.
		Trolley trolley = Trolley;

		DetachPlayer ();
		DetachAllProps ();
		if (trolley != null)
		{
			Destroy (trolley.gameObject);
		}
		RemoveAllEffects ();
		isInvulnerable = CheatManager.Instance.Data.InvinciblePlayer;
		input.Reset ();
		movement.Reset ();
		isAlive.Value = true;
		audioSource.Stop ();
		animator.Rebind ();
	}

	public void CaughtByPolly ()
	{
		transform.DOKill ();
		animator.SetTrigger ("CaughtByPolly");
	}

	/// <summary>
	/// Returns true only when the player dies; invulnerability also destroys an obstacle tagged
	/// "obstacle" instead of dying.
	/// </summary>
	public bool TryKill (GameObject obstacle)
	{
		// No Collision while reviving
		if (movement.IsReviving)
		{
			return false;
		}
		if (!PlayerProgressionManager.Instance.CanPlayerDie)
		{
			return false;
		}
		if (IsInvulnerable)
		{
			if (obstacle.tag == "obstacle")
			{
				var destructible = obstacle.GetComponentInParent<Obstacle> ();
				if (destructible != null)
				{
					destructible.DestructObstacle (true);
				}
			}
			return false;
		}
		// The first effect that handles the collision absorbs it, so no death occurs.
		for (int i = 0; i < activeItemEffects.Count; ++i)
		{
			if (activeItemEffects [i].HandlePlayerCollision (obstacle))
			{
				return false;
			}
		}
		PlaySound (diedAudioClip);
		animator.SetFloat ("Direction", 0);
		transform.DOKill ();
		movement.GoToDeadState ();
		// Drops to the level's death height over half a second while the dead state plays.
		transform.DOMoveY (movement.CurrentMovementLevelData.DiePositionY, 0.5f);
		isAlive.Value = false;
		return true;
	}

	/// <summary>
	/// An effect of the same TypeEffect is ended through UnapplyEffect first; the break keeps the
	/// loop from iterating the modified collection.
	/// </summary>
	public void ApplyEffect (ItemEffect current_effect)
	{
		foreach (ItemEffect effect in activeItemEffects)
		{
			if (effect.TypeEffect == current_effect.TypeEffect)
			{
				UnapplyEffect (effect);
				break;
			}
		}
		activeItemEffects.Add (current_effect);

		current_effect.SetParent(transform, true, true, false);
	}

	/// <summary>
	/// Removes without calling EndEffect or CancelEffect, unlike UnapplyEffect and
	/// RemoveAllEffects.
	/// </summary>
	public void RemoveEffect (ItemEffect current_effect)
	{
		if (activeItemEffects.Contains (current_effect))
		{
			activeItemEffects.Remove (current_effect);
		}
	}

	public void RemoveAllEffects ()
	{
		for (int i = activeItemEffects.Count - 1; i >= 0; --i)
		{
			activeItemEffects [i].CancelEffect ();
		}
		activeItemEffects.Clear ();
	}

	public void UnapplyEffect (ItemEffect current_effect)
	{
		if (activeItemEffects.Contains (current_effect))
		{
			current_effect.EndEffect ();
			activeItemEffects.Remove (current_effect);
		}
	}

	/// <summary>
	/// All sounds share one AudioSource, so a new clip cuts off whatever was playing.
	/// </summary>
	public void PlaySound (AudioClip clip, float volume = 1f, bool it_loops = false)
	{
		audioSource.clip = clip;
		audioSource.loop = it_loops;
		audioSource.volume = volume;
		audioSource.Play ();
	}

	/// <summary>
	/// Each attachment location holds one prop: an existing one is hidden for restoring or
	/// destroyed, then animator layer 2 follows the new prop's upper-body flag.
	/// </summary>
	public void AttachProp (PlayerProp prop_instance, bool keep_previous_prop = false)
	{
		if (prop_instance == null)
		{
			return;
		}
		foreach (PlayerProp prop in attachedProps) {
			if (prop.AttachmentLocation == prop_instance.AttachmentLocation) {
				if (keep_previous_prop) {
					prop.gameObject.SetActive (false);
					// Removing while enumerating is tolerated only because the break right after
					// leaves the loop before the enumerator moves again.
					attachedProps.Remove (prop);
					hiddenProps.Add (prop);
				} else {
					DetachProp (prop, false);
				}
				break;
			}
		}
		Transform parent_transform = GetTransform (prop_instance.AttachmentLocation);
		prop_instance.transform.SetParent (parent_transform, true, true, false);
		animator.SetLayerWeight (2, prop_instance.UpdateUpperBodyLayerWeight ? 1f : 0f);
		attachedProps.Add (prop_instance);
	}

	/// <summary>
	/// Ignores null or props not attached here; otherwise destroys the prop and, when asked,
	/// reactivates the first hidden prop at the same location.
	/// </summary>
	public void DetachProp (PlayerProp prop_instance, bool restore_previous_prop = false)
	{
		if (prop_instance == null || !attachedProps.Contains(prop_instance))
		{
			return;
		}
		// Layer 2 is zeroed and raised again only if a restored prop asks for it.
		animator.SetLayerWeight (2, 0f);
		attachedProps.Remove (prop_instance);
		Destroy (prop_instance.gameObject);

		if (restore_previous_prop) {
			foreach (PlayerProp prop in hiddenProps) {
				if (prop.AttachmentLocation == prop_instance.AttachmentLocation) {
					prop.gameObject.SetActive (true);
					attachedProps.Add (prop);
					animator.SetLayerWeight (2, prop.UpdateUpperBodyLayerWeight ? 1f : 0f);
					hiddenProps.Remove (prop);
					break;
				}
			}
		}
	}

	public bool CanPickItem (Item item)
	{
		return IsAlive.Value && !movement.IsReviving;
	}

	public bool CanStartPursuit ()
	{
		return IsAlive.Value && !movement.IsReviving;
	}

	/// <summary>
	/// Pausing pauses the clip playing and resuming carries it on; a clip already over stays over.
	/// </summary>
	private void OnGameStateUpdated(GameState state)
	{
		if (state == GameState.Paused)
		{
			audioSource.Pause ();
		}
		else if (state == GameState.Running || state == GameState.InPursuit)
		{
			audioSource.UnPause ();
		}
	}

	private void DetachAllProps ()
	{
		for (int i = attachedProps.Count - 1; i >= 0; --i)
		{
			Destroy (attachedProps [i].gameObject);
		}
		animator.SetLayerWeight (2, 0f);
		attachedProps.Clear ();
	}

	private void DetachPlayer ()
	{
		// Clearing the parent fires OnTransformParentChanged, which drops the trolley reference
		// and its animator layer weight.
		transform.parent = null;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one * characterScale;
	}

	private Transform GetTransform (PropAttachmentLocation attach)
	{
		switch (attach)
		{
			case PropAttachmentLocation.Head:
				return headAttachTransform;
			case PropAttachmentLocation.RightHand:
				return rightHandAttachTransform;
			case PropAttachmentLocation.LeftHand:
				return leftHandAttachTransform;
		}
		return headAttachTransform;
	}
}
