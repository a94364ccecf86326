/*
 * Per-joint data; IKTest hands minMaxLimit into each CCD_Ik step.
 */
using UnityEngine;

public class Joint : MonoBehaviour {
    public int jointIndex;
    public Vector2 minMaxLimit;
}
