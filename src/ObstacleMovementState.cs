/// <summary>
/// Lists obstacle motion kinds; Stationary is zero, so it is the default value.
/// </summary>
public enum ObstacleMovementState
{
	Stationary = 0,
	SameWay,
	Front,
}
