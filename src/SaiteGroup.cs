/*
 * Holds the list of strings that SaiteGroupInput scans each frame for grabs and play input.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaiteGroup : MonoBehaviour {
    public List<Saite> strings = new List<Saite>();
}
