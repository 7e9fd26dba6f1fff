/// <summary>
/// Lists effect lifecycle states: Ready is zero, followed by InUse and InCooldown.
/// </summary>
public enum SpecialEffectState
{
	Ready = 0,
	InUse,
	InCooldown,
}
