/// <summary>
/// Lists lane placements for obstacles; Any is zero, so it is the default value.
/// </summary>
public enum ObstacleLaneType
{
	Any = 0,
	Middle,
	Left,
	Right,
}
