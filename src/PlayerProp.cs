/*
 * A component holding inspector-set data for a player prop: where it attaches and whether the
 * upper-body layer weight should be updated.
 */
using UnityEngine;
using UnityEngine.Events;


public class PlayerProp : MonoBehaviour 
{
	[SerializeField]
	private PropAttachmentLocation attachmentLocation;
	public PropAttachmentLocation AttachmentLocation
	{
		get {  return attachmentLocation; }
	}

	[SerializeField]
	private bool updateUpperBodyLayerWeight;
	public bool UpdateUpperBodyLayerWeight
	{
		get {  return updateUpperBodyLayerWeight; }
	}
}
