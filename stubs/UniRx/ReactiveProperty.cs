// Stand-in for UniRx's ReactiveProperty family: a value that replays itself to each new subscriber
// and notifies only when it changes.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		new T Value { get; set; }
	}

	/// <summary>
	/// This has no Dispose and never completes its subscribers, unlike UniRx's ReactiveProperty,
	/// which completes them when disposed.
	/// </summary>
	public class ReactiveProperty<T> : IReactiveProperty<T>
	{
		readonly System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();
		T value;

		public ReactiveProperty()
		{
		}

		public ReactiveProperty(T initial_value)
		{
			value = initial_value;
		}

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
					return;
				this.value = value;
				changes.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(value);
			return changes.Subscribe(observer);
		}

		public override string ToString()
		{
			return value == null ? "(null)" : value.ToString();
		}
	}

	public class IntReactiveProperty : ReactiveProperty<int>
	{
		public IntReactiveProperty()
		{
		}

		public IntReactiveProperty(int initial_value) : base(initial_value)
		{
		}
	}

	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty()
		{
		}

		public BoolReactiveProperty(bool initial_value) : base(initial_value)
		{
		}
	}
}
