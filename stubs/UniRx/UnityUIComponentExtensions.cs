// Stand-in for UniRx's UnityUIComponentExtensions: Button clicks as an observable, values bound to a Text.
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Rx.Create<Unit>(observer =>
			{
				UnityAction handler = () => observer.OnNext(Unit.Default);
				button.onClick.AddListener(handler);
				return () => button.onClick.RemoveListener(handler);
			});
		}

		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
		{
			return source.Subscribe(value => text.text = value.ToString());
		}
	}
}
