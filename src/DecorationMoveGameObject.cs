using UnityEngine;

/// <summary>
/// Pooled decoration that moves straight along its forward at a fixed speed once placed, then
/// returns to its pool, or deactivates when it has none.
/// </summary>
public class DecorationMoveGameObject : PooledObject
{
	[SerializeField] private float speed = 5.0f;
	[SerializeField] private float moveDuration = 10.0f;

	private float movingTime;

	protected void OnEnable()
	{
		this.movingTime = 0.0f;
	}

	protected void Update()
	{
		transform.position += transform.forward * (this.speed * Time.deltaTime);
		this.movingTime += Time.deltaTime;

		if (this.movingTime >= this.moveDuration)
		{
			ReturnToPool(0.0f);
			// A returned instance is already inactive; one outside any pool stops here.
			if (gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void SetParent(Transform parent)
	{
		transform.SetParent(parent);
	}
}
