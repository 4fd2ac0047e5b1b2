/*
 * Seven named modes for choosing what graph debug drawing shows.
 */
using UnityEngine;

namespace Pathfinding {
	public enum GraphDebugMode {
		Areas,
		G,
		H,
		F,
		Penalty,
		Connections,
		Tags
	}
	
}
