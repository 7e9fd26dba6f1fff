/*
 * Swings one or both door bones open with DOTween rotations, starting timeBeforePlayerIsHere
 * seconds before the player is expected to arrive. Awake finds the bones once, and entering the
 * tile starts the timed coroutine.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenDoorObstacle : ObstacleBehaviour {
    public enum DoorOpen {
        Left,
        Right,
        Both
    }

    [SerializeField] private DoorOpen doorToOpen;
    [SerializeField] private float timeBeforePlayerIsHere = 1;

    private Transform[] doors = new Transform[2];

    protected override void Awake () {
        base.Awake ();
        GetDoors();
    }

    public override void OnPlayerEnterTile(Tile tile) {
        StartCoroutine(OpenDoor());
    }

    IEnumerator OpenDoor () {
        // For example, with the player 3 s away and a 1 s lead, the doors start rotating after 2
        // s.
        yield return new WaitForSeconds(GetTimeToLaunch() - timeBeforePlayerIsHere);
        // The left door rotates to +90 and the right door to -90 on local z, each over 1 second.
        switch (doorToOpen) {
            case DoorOpen.Left:
                doors[0].DOLocalRotate(new Vector3(0, 0, 90), 1, RotateMode.Fast);
                break;
            case DoorOpen.Right:
                doors[1].DOLocalRotate(new Vector3(0, 0, -90), 1, RotateMode.Fast);
                break;
            case DoorOpen.Both:
                doors[0].DOLocalRotate(new Vector3(0, 0, 90), 1, RotateMode.Fast);
                doors[1].DOLocalRotate(new Vector3(0, 0, -90), 1, RotateMode.Fast);
                break;
            // Only reached for a value outside the three enum members.
            default:
                Debug.LogWarning("Please, choose a door to open in " + gameObject.name + " gameObject");
                break;
        }
    }

    private void GetDoors () {
        // Expects the hierarchy Model, then its first child's first child, holding door_L_bone and
        // door_R_bone. The left door goes in slot 0 and the right in slot 1.
        Transform model = transform.Find("Model").GetChild(0).GetChild(0);
        doors[0] = model.Find("door_L_bone");
        doors[1] = model.Find("door_R_bone");
    }
}
