/*
 * Four heuristic choices: Manhattan, diagonal Manhattan, Euclidean, or none at all.
 */
using UnityEngine;

namespace Pathfinding {
	public enum Heuristic {
		Manhattan,
		DiagonalManhattan,
		Euclidean,
		None
	}

}
