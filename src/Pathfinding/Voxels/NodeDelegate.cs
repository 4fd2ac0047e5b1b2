/*
 * Callback type that receives a single GraphNode and returns nothing.
 */
using Pathfinding;

using UnityEngine;

namespace Pathfinding.Voxels {
	public delegate void NodeDelegate (GraphNode node);
    
}
