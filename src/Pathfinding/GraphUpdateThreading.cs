/*
 * Three threading choices for graph updates, with explicit integer values 0 to 2.
 */
using UnityEngine;


namespace Pathfinding {
	public enum GraphUpdateThreading : int {
		UnityThread = 0,
		SeparateThread = 1,
		SeparateAndUnityInit = 2
	}
}
