/*
 * Callback type that takes a path and current position, returning Vector3 points.
 */
using UnityEngine;

namespace Pathfinding {
	public delegate UnityEngine.Vector3[] GetNextTargetDelegate (Path p, UnityEngine.Vector3 currentPosition);
	
}
