// Replacement for the pathfinding plug-in, written from the game's calls: a point graph over the
// active objects carrying the search tag, linked where nothing on the mask blocks, searched by A*.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
    public static new AstarPath active;
    public string searchTag = "Waypoint";
    public float maxDistance = 10f;
    public LayerMask mask;
    internal List<PointNode> nodes = new List<PointNode>();

    void Awake() { active = this; }

    /// <summary>Builds the graph: a node for each active object with the tag, linking pairs within maxDistance that no collider on the mask blocks.</summary>
    public void Scan()
    {
        nodes = GameObject.FindGameObjectsWithTag(searchTag).Select(g => new PointNode { position = g.transform.position }).ToList();
        foreach (var a in nodes)
            foreach (var b in nodes)
            {
                if (a == b) continue;
                var d = b.position - a.position;
                if (d.magnitude <= maxDistance && !Physics.Raycast(a.position, d, out _, d.magnitude, mask))
                    a.connections.Add(b);
            }
    }
}

namespace Pathfinding
{
    public class PointNode
    {
        public Vector3 position;
        public readonly List<PointNode> connections = new List<PointNode>();
    }

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public List<PointNode> path = new List<PointNode>();
        public bool error;

        /// <summary>Found at once: nothing to wait for.</summary>
        public IEnumerator WaitForPath() { yield break; }
    }

    public class Seeker : MonoBehaviour
    {
        /// <summary>A* between the nodes nearest start and end.</summary>
        public Path StartPath(Vector3 start, Vector3 end)
        {
            var result = new Path();
            var nodes = AstarPath.active ? AstarPath.active.nodes : new List<PointNode>();
            if (nodes.Count == 0) { result.error = true; return result; }
            PointNode Nearest(Vector3 p) => nodes.OrderBy(n => (n.position - p).sqrMagnitude).First();
            PointNode from = Nearest(start), to = Nearest(end);
            var cost = new Dictionary<PointNode, float> { [from] = 0 };
            var cameFrom = new Dictionary<PointNode, PointNode>();
            var open = new List<PointNode> { from };
            var closed = new HashSet<PointNode>();
            while (open.Count > 0)
            {
                var current = open.OrderBy(n => cost[n] + (to.position - n.position).magnitude).First();
                if (current == to)
                {
                    for (var n = to; n != null; n = cameFrom.TryGetValue(n, out var p) ? p : null) result.path.Insert(0, n);
                    result.vectorPath = result.path.Select(n => n.position).ToList();
                    return result;
                }
                open.Remove(current);
                closed.Add(current);
                foreach (var next in current.connections.Where(n => !closed.Contains(n)))
                {
                    float c = cost[current] + (next.position - current.position).magnitude;
                    if (cost.TryGetValue(next, out var old) && old <= c) continue;
                    cost[next] = c;
                    cameFrom[next] = current;
                    if (!open.Contains(next)) open.Add(next);
                }
            }
            result.error = true;
            return result;
        }
    }
}
