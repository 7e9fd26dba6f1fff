/*
 * Describes a building's footprint through its required BoxCollider and lists the orientations it
 * accepts on the left and right sides. GetDepth and GetWidth read the collider size and swap the x
 * and z axes for the two quarter-turn orientations.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class Building : MonoBehaviour
{

	public enum OrientationType
	{
		Face,
		QuarterTurn,
		CounterQuarterTurn,
		Back
	}

	[SerializeField]
	private OrientationType[] supportedOrientationsLeft;

	[SerializeField]
	private OrientationType[] supportedOrientationsRight;

	public float GetDepth(OrientationType orientation)
	{
		BoxCollider box_collider = GetComponent<BoxCollider>();

		// Example: a collider size of (4, 6, 10) gives depth 10 for Face or Back and depth 4 for
		// either quarter turn; GetWidth returns the other axis.
		switch (orientation)
		{
			case OrientationType.Face:
			case OrientationType.Back:
				return box_collider.size.z;
			default:
				return box_collider.size.x;
		}
	}

	public float GetWidth(OrientationType orientation)
	{
		BoxCollider box_collider = GetComponent<BoxCollider>();

		switch (orientation)
		{
			case OrientationType.Face:
			case OrientationType.Back:
				return box_collider.size.x;
			default:
				return box_collider.size.z;
		}
	}

	public IEnumerable<OrientationType> SupportedOrientationsLeft { get { return supportedOrientationsLeft; } }
	public IEnumerable<OrientationType> SupportedOrientationsRight { get { return supportedOrientationsRight; } }

}
