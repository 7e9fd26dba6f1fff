// Stand-in for UniRx's ReactiveCollection<T>: a Collection<T> that publishes its adds, removes and
// resets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
	public struct CollectionAddEvent<T>
	{
		public int Index { get; private set; }
		public T Value { get; private set; }

		public CollectionAddEvent(int index, T value) : this()
		{
			Index = index;
			Value = value;
		}
	}

	public struct CollectionRemoveEvent<T>
	{
		public int Index { get; private set; }
		public T Value { get; private set; }

		public CollectionRemoveEvent(int index, T value) : this()
		{
			Index = index;
			Value = value;
		}
	}

	public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
	{
		int Count { get; }
		T this[int index] { get; }
		IObservable<CollectionAddEvent<T>> ObserveAdd();
		IObservable<CollectionRemoveEvent<T>> ObserveRemove();
		IObservable<Unit> ObserveReset();
	}

	/// <summary>
	/// Replacing an item through the indexer publishes nothing here because SetItem is not
	/// overridden, whereas UniRx's ReactiveCollection reports it as a replace.
	/// </summary>
	public class ReactiveCollection<T> : Collection<T>, IReadOnlyReactiveCollection<T>
	{
		readonly Subject<CollectionAddEvent<T>> added = new Subject<CollectionAddEvent<T>>();
		readonly Subject<CollectionRemoveEvent<T>> removed = new Subject<CollectionRemoveEvent<T>>();
		readonly Subject<Unit> reset = new Subject<Unit>();

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			added.OnNext(new CollectionAddEvent<T>(index, item));
		}

		protected override void RemoveItem(int index)
		{
			T item = this[index];
			base.RemoveItem(index);
			removed.OnNext(new CollectionRemoveEvent<T>(index, item));
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			reset.OnNext(Unit.Default);
		}

		public IObservable<CollectionAddEvent<T>> ObserveAdd()
		{
			return added;
		}

		public IObservable<CollectionRemoveEvent<T>> ObserveRemove()
		{
			return removed;
		}

		public IObservable<Unit> ObserveReset()
		{
			return reset;
		}
	}
}
