// Stand-in for UniRx.Triggers: small MonoBehaviours added to a GameObject that turn its engine
// messages (OnDestroy, OnDisable, OnTriggerEnter) into observables.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		bool calledDestroy;
		Subject<Unit> onDestroy;

		void OnDestroy()
		{
			calledDestroy = true;
			if (onDestroy != null)
			{
				onDestroy.OnNext(Unit.Default);
				onDestroy.OnCompleted();
			}
		}

		public IObservable<Unit> OnDestroyAsObservable()
		{
			if (this == null || calledDestroy)
				return Rx.Return(Unit.Default);
			return onDestroy ?? (onDestroy = new Subject<Unit>());
		}
	}

	/// <summary>
	/// Only OnDisable here; the UniRx trigger also gives OnEnableAsObservable.
	/// </summary>
	public class ObservableEnableTrigger : MonoBehaviour
	{
		Subject<Unit> onDisable;

		void OnDisable()
		{
			if (onDisable != null)
				onDisable.OnNext(Unit.Default);
		}

		void OnDestroy()
		{
			if (onDisable != null)
				onDisable.OnCompleted();
		}

		public IObservable<Unit> OnDisableAsObservable()
		{
			return onDisable ?? (onDisable = new Subject<Unit>());
		}
	}

	/// <summary>
	/// Only OnTriggerEnter here; the UniRx trigger also gives OnTriggerStay and OnTriggerExit.
	/// </summary>
	public class ObservableTriggerTrigger : MonoBehaviour
	{
		Subject<Collider> onTriggerEnter;

		void OnTriggerEnter(Collider other)
		{
			if (onTriggerEnter != null)
				onTriggerEnter.OnNext(other);
		}

		void OnDestroy()
		{
			if (onTriggerEnter != null)
				onTriggerEnter.OnCompleted();
		}

		public IObservable<Collider> OnTriggerEnterAsObservable()
		{
			return onTriggerEnter ?? (onTriggerEnter = new Subject<Collider>());
		}
	}

	public static class ObservableTriggerExtensions
	{
		static T GetOrAddComponent<T>(GameObject game_object) where T : Component
		{
			T component = game_object.GetComponent<T>();
			return component != null ? component : game_object.AddComponent<T>();
		}

		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
				return Rx.Return(Unit.Default);
			return GetOrAddComponent<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
		}

		public static IObservable<Unit> OnDisableAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
				return Rx.Empty<Unit>();
			return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
		}

		public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
				return Rx.Empty<Collider>();
			return component.gameObject.OnTriggerEnterAsObservable();
		}

		public static IObservable<Collider> OnTriggerEnterAsObservable(this GameObject game_object)
		{
			if (game_object == null)
				return Rx.Empty<Collider>();
			return GetOrAddComponent<ObservableTriggerTrigger>(game_object).OnTriggerEnterAsObservable();
		}
	}
}
