/// <summary>
/// Lists currency kinds, with Soft at zero and Hard, Money and Ad following in order.
/// </summary>
public enum CurrencyType
{
	Soft = 0,
	Hard,
	Money,
	Ad
}
