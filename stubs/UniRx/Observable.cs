// Stand-in for UniRx's Observable operators and extension classes: each hands on to
// System.Reactive.Linq, so that src/ reaches them through `using UniRx;` alone.
using System;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class Observable
	{
		public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> add_handler, Action<TDelegate> remove_handler)
		{
			return Rx.Create<TEventArgs>(observer =>
			{
				TDelegate handler = conversion(observer.OnNext);
				add_handler(handler);
				return () => remove_handler(handler);
			});
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Rx.Where(source, predicate);
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
		{
			return Rx.Skip(source, count);
		}

		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Rx.FirstOrDefaultAsync(source, predicate);
		}

		public static IObservable<T> Finally<T>(this IObservable<T> source, Action finally_action)
		{
			return Rx.Finally(source, finally_action);
		}

		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
		{
			return new ObservableYieldInstruction<T>(source);
		}
	}

	public static class ObservableExtensions
	{
		// The optional on_error makes System.ObservableExtensions.Subscribe the better overload in files
		// that also import System, so the two never clash; files that import only UniRx get this one.
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> on_next, Action<Exception> on_error = null)
		{
			return on_error == null ? System.ObservableExtensions.Subscribe(source, on_next) : System.ObservableExtensions.Subscribe(source, on_next, on_error);
		}
	}

	public static class ObservableComponentExtensions
	{
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
		{
			return Rx.TakeUntil(source, target.OnDestroyAsObservable());
		}

		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
		{
			return Rx.TakeUntil(source, target.OnDisableAsObservable());
		}
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			component.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
			return disposable;
		}
	}

	// A coroutine yields on this until the observable completes; an error is thrown into the coroutine.
	public class ObservableYieldInstruction<T> : CustomYieldInstruction, IDisposable
	{
		readonly IDisposable subscription;
		bool done;
		Exception error;

		public ObservableYieldInstruction(IObservable<T> source)
		{
			subscription = source.Subscribe(_ => { }, e => { error = e; done = true; }, () => done = true);
		}

		public override bool keepWaiting
		{
			get
			{
				if (error != null)
					throw error;
				return !done;
			}
		}

		public void Dispose()
		{
			subscription.Dispose();
		}
	}
}
