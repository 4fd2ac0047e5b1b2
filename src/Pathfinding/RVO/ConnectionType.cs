/*
 * Two-member enum in the RVO namespace: Connection or ModifyNode.
 */
using UnityEngine;
using Pathfinding;

namespace Pathfinding.RVO {
	public enum ConnectionType {
		Connection,
		ModifyNode
	}
}
