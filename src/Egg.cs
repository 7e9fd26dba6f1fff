/*
 * A collectible egg placed along a path that adds to the score when the player touches it or when
 * it is pulled past the player. Each frame, Update keeps its look in step with the double-score
 * bonus and raises or lowers it to match the player's flying state. It then either counts down to
 * leaving after pickup or, once MoveToPlayer is called, eases toward a point ahead of the player.
 * Reset restores the pickup-ready state on enable and on each placement.
 */
using UnityEngine;
using DG.Tweening;
using SynoNix;

public class Egg : PathableObject
{
	[System.Serializable]
	public struct MoveToPlayerInfos
	{
		public float LerpSpeedMin;
		public float LerpSpeedMax;
		public float LerpForwardOffsetSpeedMin;
		public float LerpForwardOffsetSpeedMax;
		/// <summary>
		/// Player speed at which each Min/Max pair reaches its Max. Mathf.Lerp clamps the ratio, so
		/// faster speeds also use the Max values.
		/// </summary>
		public float MaxPlayerSpeed;
	}

	[SerializeField]
	float eggCount = 10f;

	[SerializeField]
	Fx effectPrefab;

	[SerializeField]
	float timeToUp = 0.2f;

	[SerializeField]
	float heightToFly = 2.5f;

	[SerializeField]
	float swellScale = 1.5f;

	[SerializeField]
	float timeToSwell = 0.3f;

	[SerializeField]
	Color colorMultiplied;

	[SerializeField]
	MoveToPlayerInfos moveToPlayer;

	[SerializeField]
	Fx fxMultiplierPrefab;

	Collider eggCollider;
	Fx fxMultiplierInstance;
	Fx fxPickingInstance;
	Material material;
	float initialPositionY;
	MeshRenderer meshRenderer;

	/// <summary>
	/// Above zero only after pickup. While it counts down, the egg waits for its pickup effect and
	/// stops following the player.
	/// </summary>
	float returnToPoolTimer = 0f;

	bool movesToPlayer = false;
	/// <summary>
	/// True while the egg sits at heightToFly or is tweening there.
	/// </summary>
	bool isOnFlyPosition;

	protected void Awake()
	{
		meshRenderer = GetComponentInChildren<MeshRenderer>();
		eggCollider = GetComponent<Collider>();

		if (fxMultiplierPrefab != null)
		{
			fxMultiplierInstance = Instantiate(fxMultiplierPrefab);
			fxMultiplierInstance.transform.SetParent(transform, true, true);
			fxMultiplierInstance.gameObject.SetActive(false);
		}

		if (effectPrefab != null)
		{
			fxPickingInstance = Instantiate(effectPrefab);
			fxPickingInstance.transform.SetParent(transform, true, true);
			fxPickingInstance.gameObject.SetActive(false);
		}

		isOnFlyPosition = false;

		// Reading .material gives this renderer its own material instance, so the color tweens
		// affect only this egg.
		material = GetComponentInChildren<MeshRenderer>().material;
	}

	protected void OnEnable()
	{
		Reset();
	}

	protected void OnTriggerEnter(Collider collider_info)
	{
		if (collider_info.tag == "Player")
		{
			Collect();
		}
	}

	public override void SetPathPosition(Transform parent, Vector3 position)
	{
		base.SetPathPosition(parent, position);

		Reset();

		// Recorded after Reset so that DescendEgg can later tween back to this world height.
		initialPositionY = position.y;

		// An egg placed while the player is already flying rises straight away.
		if (MainPlayer.Instance != null && MainPlayer.Instance.Movement.IsFlying.Value)
		{
			AscendEgg();
		}
	}

	public void Collect()
	{
		// Disabling the collider first stops a second trigger from counting the same egg.
		eggCollider.enabled = false;

		if (ScoreManager.Instance != null)
		{
			ScoreManager.Instance.AddEgg(eggCount);
			// The mission count is scaled by the bonus and truncates the float egg count, e.g.
			// eggCount 10 with bonus 2 reports 20.
			MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, (int)eggCount * ScoreManager.Instance.DoubleScoreBonus.Value);

			if (movesToPlayer)
			{
                MissionManager.Instance.TriggerEventMission(MissionEventType.EggMagnet, (int)eggCount * ScoreManager.Instance.DoubleScoreBonus.Value);
            }
		}

		LaunchCollectEffect();
	}

	protected void Update()
	{
		if (MainPlayer.Instance == null)
		{
			return;
		}

		// Changes the look only on a transition: a shown multiplier effect with the bonus back at
		// 1 unmultiplies, and a hidden one with the bonus at 2 multiplies.
		if (fxMultiplierInstance != null && fxMultiplierInstance.gameObject.activeInHierarchy)
		{
			if (ScoreManager.Instance.DoubleScoreBonus.Value == 1)
			{
				UnmultiplyEgg();
			}
		}
		else if (fxMultiplierInstance != null)
		{
			if (ScoreManager.Instance.DoubleScoreBonus.Value == 2)
			{
				MultiplyEgg();
			}
		}

		if (MainPlayer.Instance.Movement.IsFlying.Value)
		{
			if (!isOnFlyPosition)
			{
				AscendEgg();
			}
		}
		else
		{
			if (isOnFlyPosition)
			{
				DescendEgg();
			}
		}

		if (returnToPoolTimer > 0f)
        {
			returnToPoolTimer -= Time.deltaTime;
			// Once the timer crosses zero, the egg is returned to its pool, or destroyed if it has
			// none.
			if(returnToPoolTimer < 0f)
            {
				returnToPoolTimer = 0f;
				Kill();
            }
		}
        else if (movesToPlayer)
        {
            MainPlayer player = MainPlayer.Instance;
            // Example: Speed 15 and MaxPlayerSpeed 20 give a ratio of 0.75, so forward offsets of
            // 1 and 3 place the target 2.5 ahead of the player.
            float speed_ratio = (player.Movement.Speed / moveToPlayer.MaxPlayerSpeed);
            float forward_offset_world = Mathf.Lerp(moveToPlayer.LerpForwardOffsetSpeedMin, moveToPlayer.LerpForwardOffsetSpeedMax, speed_ratio);

            Vector3 player_position = player.transform.position + Vector3.forward * forward_offset_world;

			float speed = Mathf.Lerp(moveToPlayer.LerpSpeedMin, moveToPlayer.LerpSpeedMax, speed_ratio);
			// Lerping by deltaTime times speed closes a fraction of the remaining gap each frame,
			// so the egg slows as it nears the target.
			transform.position = Vector3.Lerp(transform.position, player_position, Time.deltaTime * speed);

            // Once pulled behind the player's z, the egg counts as collected even without a
            // trigger hit.
            if (transform.position.z < MainPlayer.Instance.transform.position.z)
            {
                Collect();
            }
        }
	}

	public void AscendEgg()
	{
		if (isOnFlyPosition)
		{
			return;
		}

		// Tweens to the absolute world height heightToFly, not to an offset from the path.
		transform.DOMoveY(heightToFly, timeToUp).SetEase(Ease.InElastic);
		isOnFlyPosition = true;
	}

	public void DescendEgg()
	{
		if (!isOnFlyPosition)
		{
			return;
		}

		transform.DOMoveY(initialPositionY, timeToUp);
		isOnFlyPosition = false;
	}

	public void MultiplyEgg()
	{
		if (fxMultiplierInstance != null)
		{
			fxMultiplierInstance.gameObject.SetActive(true);
		}

		if(material != null)
        {
			DOTween.Sequence()
				.Append(transform.DOScale(swellScale, timeToSwell))
				.Join(material.DOColor(colorMultiplied, timeToSwell))
				.Play();
		}
	}

	public void UnmultiplyEgg()
	{
		if (fxMultiplierInstance != null)
		{
			fxMultiplierInstance.gameObject.SetActive(false);
		}

		if (material != null)
		{
			DOTween.Sequence()
				.Append(transform.DOScale(Vector3.one, timeToSwell))
				.Join(material.DOColor(Color.white, timeToSwell))
				.Play();
		}
	}

    public void MoveToPlayer()
    {
		movesToPlayer = true;
		// Unparents while keeping the world position, so moving the path no longer carries the
		// egg.
		transform.SetParent(null, true);
    }

    void Reset()
	{
		isOnFlyPosition = false;

		if (fxPickingInstance != null && fxPickingInstance.gameObject.activeInHierarchy)
		{
			fxPickingInstance.gameObject.SetActive(false);
		}

		if (fxMultiplierInstance != null && fxMultiplierInstance.gameObject.activeInHierarchy)
		{
			fxMultiplierInstance.gameObject.SetActive(false);
		}

		meshRenderer.enabled = true;
		eggCollider.enabled = true;

		movesToPlayer = false;

		// With no score manager, the multiplier look is left as it is.
		if(ScoreManager.Instance == null)
        {
			return;
        }

		if (ScoreManager.Instance.DoubleScoreBonus.Value == 2)
		{
			MultiplyEgg();
		}
		else
		{
			UnmultiplyEgg();
		}
	}

	void Kill()
	{
		var poolableObject = GetComponent<PooledObject>();
		if (poolableObject != null)
		{
			poolableObject.ReturnToPool();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void LaunchCollectEffect(float pitch_multiplier = 1f)
	{
		if (fxPickingInstance != null)
		{
			fxPickingInstance.gameObject.SetActive(true);
		}

		// Hides the egg while its pickup effect plays.
		meshRenderer.enabled = false;

		// With no pickup effect to wait for, the egg goes back to the pool on its next update.
		returnToPoolTimer = fxPickingInstance != null ? fxPickingInstance.LifeSpan : Mathf.Epsilon;
	}
}
