/// <summary>
/// Numbers the events that missions track with explicit values from 0 to 28, grouped into spending,
/// pursuit, dodging, input and collection; the store raises ItemLevelUp whenever an item is
/// upgraded.
/// </summary>
public enum MissionEventType
{
	SpentSoft = 0,
	SpentHard = 1,

	StartPursuit = 2,
	EndPursuit = 3,

	DodgeCroco = 4,
	DodgeBarely = 5,
	UnderATunnel = 6,
	UnderABridge = 7,
	OnABridge = 8,

	InputLeft = 9,
	InputRight = 10,
	InputJump = 11,
	InputSlide = 12,

	Egg = 13,
	EggBasket = 14,
	GoToSewer = 15,
	Distance = 16,
	PursuitTime = 17,
	Score = 18,
	EggMagnet = 19,
	ExitSewer = 20,
	ObjectCollecting = 21,
	UseSpecialEffect = 22,
	PollyHit = 23,
	BumpOnMovingObstacle = 24,
	JumpOverPolly = 25,
	ItemLevelUp = 26,
	CollectItem = 27,
	GoToClouds = 28,
}
