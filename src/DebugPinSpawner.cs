/*
 * Spawns marker objects from the DEBUG_Pin resource and records each one in a static list that
 * both spawn methods share and that is created on the first spawn, so RemoveAllPins can destroy
 * them all together.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugPinSpawner : MonoBehaviour
{
  private static List<GameObject> spawnedPinArray;

  /// <summary>
  /// Does nothing before the first spawn, while the list is still null; after that it destroys each
  /// tracked pin and empties the list.
  /// </summary>
  public static void RemoveAllPins()
  {
    if (spawnedPinArray == null)
      return;

    foreach (var pin in spawnedPinArray)
	  GameObject.Destroy(pin);

    spawnedPinArray.Clear();
  }

  public static GameObject SpawnDebugPin(Vector3 position, Quaternion rotation = default(Quaternion), Color color = default(Color), string name_postfix = "")
  {
    GameObject pin = Instantiate(Resources.Load("DEBUG_Pin")) as GameObject;
    pin.transform.position = position;
    pin.transform.rotation = rotation;
    pin.transform.name += name_postfix;

    var renderers = pin.GetComponentsInChildren<MeshRenderer>();

    // Reading material gives each renderer its own material instance, so the tint changes only
    // this pin; with the default argument, every component of the color is zero.
    foreach (var renderer in renderers)
      renderer.material.color     = color;

	if (spawnedPinArray == null)
	  spawnedPinArray = new List<GameObject>();

	spawnedPinArray.Add(pin);

    return pin;
  }

  public static GameObject SpawnDebugPinForEditor(string name_postfix, Vector3 position)
  {
    GameObject pin = Instantiate(Resources.Load("DEBUG_Pin")) as GameObject;
    pin.transform.position = position;
    pin.transform.name += name_postfix;

    if (spawnedPinArray == null)
      spawnedPinArray = new List<GameObject>();

    spawnedPinArray.Add(pin);

    return pin;
  }

  // Update is called once per frame
  void Update()
  {
  }
}
