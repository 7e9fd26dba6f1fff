// Stand-in for UniRx.Toolkit's ObjectPool<T>: a queue of inactive Components, rented (activated)
// and returned (deactivated); PreloadAsync spreads the creations over engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Toolkit
{
	public abstract class ObjectPool<T> where T : Component
	{
		readonly Queue<T> queue = new Queue<T>();

		public int Count { get { return queue.Count; } }

		protected abstract T CreateInstance();

		protected virtual void OnBeforeRent(T instance)
		{
			instance.gameObject.SetActive(true);
		}

		protected virtual void OnBeforeReturn(T instance)
		{
			instance.gameObject.SetActive(false);
		}

		protected virtual void OnClear(T instance)
		{
			if (instance != null && instance.gameObject != null)
				UnityEngine.Object.Destroy(instance.gameObject);
		}

		public T Rent()
		{
			T instance = queue.Count > 0 ? queue.Dequeue() : CreateInstance();
			OnBeforeRent(instance);
			return instance;
		}

		public void Return(T instance)
		{
			if (instance == null)
				throw new ArgumentNullException("instance");
			OnBeforeReturn(instance);
			queue.Enqueue(instance);
		}

		public void Clear(bool call_on_before_rent = false)
		{
			while (queue.Count != 0)
			{
				T instance = queue.Dequeue();
				if (call_on_before_rent)
					OnBeforeRent(instance);
				OnClear(instance);
			}
		}

		// Each engine frame creates up to `threshold` instances into the pool; the frame after Count
		// reaches preload_count, it sends one Unit and completes.
		public IObservable<Unit> PreloadAsync(int preload_count, int threshold)
		{
			return Rx.Create<Unit>(observer =>
			{
				var next_frame = new System.Reactive.Disposables.SerialDisposable();
				Action step = null;
				step = () =>
				{
					if (Count >= preload_count)
					{
						observer.OnNext(Unit.Default);
						observer.OnCompleted();
						return;
					}
					int create_count = Math.Min(preload_count - Count, threshold);
					try
					{
						for (int i = 0; i < create_count; i++)
							Return(CreateInstance());
					}
					catch (Exception e)
					{
						observer.OnError(e);
						return;
					}
					next_frame.Disposable = FrameQueue.Post(step);
				};
				next_frame.Disposable = FrameQueue.Post(step);
				return next_frame;
			});
		}
	}
}
