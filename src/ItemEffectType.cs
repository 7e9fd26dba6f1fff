/// <summary>
/// Lists item effect kinds; the final Count member is 9, which equals the number of kinds declared
/// before it.
/// </summary>
public enum ItemEffectType
{
	CancelPursuit = 0,
	Fly,
	Midas,
	CooldownReduction,
	Magnet,
	DoubleScore,
	Shield,
	CloudAccess,
	SewerAccess,

	Count
}
