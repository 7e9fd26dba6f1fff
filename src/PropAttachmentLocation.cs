/// <summary>
/// Lists where a prop can attach: the head, the right hand or the left hand.
/// </summary>
public enum PropAttachmentLocation
{
	Head = 0,
	RightHand,
	LeftHand,
}
