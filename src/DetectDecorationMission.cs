/*
 * Reports its serialized mission event to MissionManager when a collider tagged Player enters
 * while the main player is not reviving.
 */
using UnityEngine;

public class DetectDecorationMission : MonoBehaviour {
	[SerializeField] private MissionEventType missionEventType;

	public void OnTriggerEnter(Collider collider) {
		if (collider.tag == "Player" && !MainPlayer.Instance.Movement.IsReviving) {
			MissionManager.Instance.TriggerEventMission(missionEventType);
		}
	}
}
