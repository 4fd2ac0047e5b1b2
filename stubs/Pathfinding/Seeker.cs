// Stand-in for the A* Pathfinding Project: a path is the straight line from start to end,
// as waypoints at most a quarter unit apart (the grid's node size), both ends included, handed back at once.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour
{
    public Path StartPath(Vector3 start, Vector3 end, System.Action<Path> callback)
    {
        var path = new Path();
        int steps = System.Math.Max(1, (int)System.Math.Ceiling(Vector3.Distance(start, end) * 4));
        for (int i = 0; i <= steps; i++) path.vectorPath.Add(Vector3.Lerp(start, end, (float)i / steps));
        callback(path);
        return path;
    }
}

namespace Pathfinding
{
    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    // Named by the node callbacks in src/Pathfinding; nothing in it is called.
    public class GraphNode { }
}
