using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ball prefab's root: names the shadow objects that belong to it.
/// </summary>
public class Ball : MonoBehaviour {
    public List<GameObject> shadows = new List<GameObject>();
}
