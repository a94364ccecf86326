/*
 * Names three primitive shapes: sphere, cube and capsule.
 */
using System;
using UnityEngine;
using UnityThreading;
using Random = UnityEngine.Random;

public enum ObjType {
	Sphere,
	Cube,
	Capsule
}
