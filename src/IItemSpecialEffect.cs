/*
 * Contract for an item special effect that exposes its effect, its reactive state and
 * availability, and a display name, with an initializer and a start call that returns a bool.
 */
using UnityEngine;
using UniRx;

public interface IItemSpecialEffect
{
	ItemEffect ItemEffect { get; }

	IReadOnlyReactiveProperty<SpecialEffectState> State { get; }

	IReadOnlyReactiveProperty<bool> IsAvailable { get; }

	string DisplayName { get; }


	void Initialize();

	bool StartEffect();
}
