/*
 * Holds references to a turret model's shoot points and turret object, with no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using TDSTK;

public class TurretModelReplacement : MonoBehaviour {
    public List<Transform> shootPointList = new List<Transform>();
    public Transform turretObject;

}
