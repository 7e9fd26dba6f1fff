/*
 * Base component for objects handed out by pools. It stores the key set through Initialize and
 * sends itself back to PoolManager under that key, either at once or after a delay. Subclasses
 * override the three empty hooks that the pool calls on clear, rent and return.
 */
using System.Collections;
using SynoNix;
using UnityEngine;

public class PooledObject : MonoBehaviour
{
	public bool LogDestroy { get; set; }

	private int key;

	protected virtual void Awake()
	{
		LogDestroy = true;
	}

	private void OnDestroy()
	{
	}

	public virtual void OnClear()
	{
	}

	public virtual void OnBeforeRent()
	{
	}

	public virtual void OnBeforeReturn()
	{
	}
	
	public void ReturnToPool(float delay = 0.0f)
	{
		// Only an exact zero returns within this call; any other delay starts the waiting
		// coroutine.
		if (delay == 0.0f)
		{
			PoolManager.Instance.Return(key, this);
		}
		else
		{
			StartCoroutine(ReturnToPoolRoutine(delay));
		}

	}

	public void Initialize(int pool_key)
	{
		key = pool_key;
	}

	private IEnumerator ReturnToPoolRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);

		PoolManager.Instance.Return(key, this);
	}
}
