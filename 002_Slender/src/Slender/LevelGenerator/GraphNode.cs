/*
 * Keeps each room's links in LinkedNodes: AddLink skips a node already present, RemoveLink drops
 * one occurrence, and with bothWays the call repeats once on the other node with bothWays false,
 * so the recursion stops there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Slender.LevelGenerator
{
    /// <summary>
    /// A room of the level graph.
    /// </summary>
    public class GraphNode : MonoBehaviour
    {
        public List<GraphNode> LinkedNodes;

        public void AddLink(GraphNode node, bool bothWays)
        {
            if (!LinkedNodes.Contains(node))
                LinkedNodes.Add(node);
            if (bothWays)
                node.AddLink(this, false);
        }

        public void RemoveLink(GraphNode node, bool bothWays)
        {
            LinkedNodes.Remove(node);
            if (bothWays)
                node.RemoveLink(this, false);
        }
    }
}
