/// <summary>
/// Names three ways to complete a mission, with explicit values 0 to 2.
/// </summary>
public enum CompleteMissionFlagType
{
	Ad = 0,
	HardCurrency = 1,
	DoubleHardCurrency = 2
}
