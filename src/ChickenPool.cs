/*
 * A UniRx object pool for one PooledObject prefab. New instances are instantiated under
 * HierarchyParent and get the prefab's instance ID as the key they later pass to
 * PoolManager.Instance.Return. The rent, return and clear hooks call the instance's own hooks
 * around the base behavior. queueCount copies Count after each create, rent and return so it can
 * be read in the inspector.
 */
using BitStrap;
using SynoNix;
using UniRx.Toolkit;
using UnityEngine;

public class ChickenPool : ObjectPool<PooledObject>
{
	[ReadOnly]
	public int queueCount;

	private int prefabInstanceId;
	private readonly PooledObject prefab;
	private int extraInstances = 0;

	public bool ReportInstanceCreation { get; set; }
	public bool IsActive { get; set; }
	public Transform HierarchyParent { get; private set; }

	public ChickenPool(PooledObject prefab, Transform parent)
	{
		this.prefab = prefab;
		HierarchyParent = parent;
		prefabInstanceId = prefab.GetInstanceID();
		ReportInstanceCreation = true;
	}

	public void ClearInstance(PooledObject instance)
	{
		OnClear(instance);
	}

	protected override PooledObject CreateInstance()
	{
		PooledObject instance = UnityEngine.Object.Instantiate(prefab);
		instance.transform.SetParent(HierarchyParent);

		instance.Initialize(prefabInstanceId);

		queueCount = Count;

		// Each instance created while ReportInstanceCreation is true is counted as extra and logs
		// a warning with the running total.
		if (ReportInstanceCreation)
		{
			extraInstances++;
			Debug.LogWarningFormat("ChickenPool.CreateInstance of {0}. Extra instances : {1}. ", prefab.name, extraInstances);
		}

		return instance;
	}

	protected override void OnClear(PooledObject instance)
	{
		// LogDestroy is switched off before the base OnClear disposes of the instance.
		instance.LogDestroy = false;
		instance.OnClear();

		base.OnClear(instance);
	}

	protected override void OnBeforeRent(PooledObject instance)
	{
		instance.OnBeforeRent();

		base.OnBeforeRent(instance);

		queueCount = Count;
	}

	protected override void OnBeforeReturn(PooledObject instance)
	{
		// The base return runs first. The instance is then reparented to HierarchyParent, and its
		// own OnBeforeReturn hook runs last.
		base.OnBeforeReturn(instance);

		instance.transform.SetParent(HierarchyParent);

		queueCount = Count;

		instance.OnBeforeReturn();
	}
}
