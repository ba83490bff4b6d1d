/*
 * Randomly thins the level's node graph on Start while keeping it connected, then raises
 * onRandomGraphGenerated for the door controllers. Edges are rebuilt from every GraphNode's
 * LinkedNodes, shuffled and tried one at a time. A link is cut only when both ends have more than
 * two links, and it is restored if a breadth-first connectivity check then fails. edgesToRemove
 * caps how many candidate edges are tried, and -1 means no cap.
 */
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Slender.LevelGenerator
{
    public class GraphNodeManager : MonoBehaviour
    {
        [HideInInspector]
        public int DoorCount;
        [HideInInspector]
        public int MaxDoorCount;
        public int edgesToRemove = -1;
        public List<GraphEdge> EdgesList = null;
        public event System.Action onRandomGraphGenerated;

        /// <summary>
        /// Adds one GraphEdge per linked pair. Null links are skipped, and so are pairs already
        /// listed in either direction, so A-B and B-A give a single edge.
        /// </summary>
        private void BuildEdgesList()
        {
            EdgesList = new List<GraphEdge>();

            var graphNodes = FindObjectsOfType<GraphNode>().ToList();
            foreach (var graphNode in graphNodes)
            {
                if (graphNode != null)
                {
                    var linkedNodes = graphNode.LinkedNodes;
                    if (linkedNodes != null)
                    {
                        foreach (var linkedNode in linkedNodes.Where(linkedNode =>
                        {
                            if (linkedNode != null)
                            {
                                return EdgesList.FirstOrDefault(edge =>
                                    (edge.Vertice1 == graphNode && edge.Vertice2 == linkedNode) ||
                                    (edge.Vertice1 == linkedNode && edge.Vertice2 == graphNode)) == null;
                            }

                            return false;
                        }))
                        {
                            EdgesList.Add(new GraphEdge { Vertice1 = graphNode, Vertice2 = linkedNode });
                        }
                    }
                }
            }
        }

        private void GenerateRandomGraph(int edges = -1)
        {
            var edgeCount = edges;

            BuildEdgesList();

            // edgesBuff is the same list as EdgesList, so the shuffle and the removals below empty
            // EdgesList as well.
            var edgesBuff = EdgesList;
            Shuffle(ref edgesBuff);

            while (edgesBuff.Count > 0)
            {
                if (edgeCount == 0)
                {
                    break;
                }

                var edge = edgesBuff.FirstOrDefault();

                if (edge != null)
                {
                    // An edge is tried only when both endpoints have more than two links, and a
                    // cut that gets restored still counts toward edgeCount. With edges 2, the
                    // first two eligible edges are tried whatever the outcome. With -1, edgeCount
                    // never reaches 0, because it is only decremented while positive.
                    if (edge.Vertice1.LinkedNodes.Count > 2 && edge.Vertice2.LinkedNodes.Count > 2)
                    {
                        edge.Vertice1.RemoveLink(edge.Vertice2, true);
                        if (!CheckGraphConnectivity())
                        {
                            edge.Vertice1.AddLink(edge.Vertice2, true);
                        }

                        if (edgeCount > 0)
                        {
                            edgeCount--;
                        }
                    }
                }

                edgesBuff.Remove(edge);
            }

            if (onRandomGraphGenerated != null)
            {
                onRandomGraphGenerated();
            }
        }

        /// <summary>
        /// Walks breadth-first from the first node found and removes each reached neighbour from
        /// nodes; the graph is connected when nothing is left. With no nodes at all, the walk
        /// starts from null and returns true.
        /// </summary>
        public bool CheckGraphConnectivity()
        {
            var nodes = FindObjectsOfType<GraphNode>().ToList();

            List<GraphNode> nodesToChecked = new List<GraphNode>();
            List<GraphNode> nodesToCount = new List<GraphNode>();

            var node = nodes.FirstOrDefault();
            nodes.Remove(node);
            nodesToChecked.Add(node);
            while (nodesToChecked.Count > 0)
            {
                node = nodesToChecked.FirstOrDefault();
                nodesToChecked.Remove(node);
                nodesToCount.Add(node);

                if (node == null)
                {
                    continue;
                }

                List<GraphNode> nodesToDelete = new List<GraphNode>();

                foreach (var graphNode in node.LinkedNodes.Where(graphNode => nodes.Contains(graphNode)))
                {
                    nodesToDelete.Add(graphNode);
                    nodesToChecked.Add(graphNode);
                }

                foreach (var graphNode in nodesToDelete)
                {
                    nodes.Remove(graphNode);
                }
            }

            return nodes.Count == 0;
        }

        public void RemoveEmptyFields()
        {
            var nodes = FindObjectsOfType<GraphNode>();

            foreach (var node in nodes)
            {
                // Unity's == treats destroyed objects as null, so links to deleted nodes are
                // cleared as well.
                node.LinkedNodes.RemoveAll(graphNode => graphNode==null);
            }
        }

        /// <summary>
        /// In-place Fisher-Yates shuffle. For a 3-item list, slot 2 swaps with a random index from
        /// 0 to 2, then slot 1 swaps with 0 or 1. Each call makes a new time-seeded System.Random.
        /// </summary>
        public static void Shuffle<T>(ref List<T> list)
        {
            System.Random rnd = new System.Random();
            var n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rnd.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        private void OnDrawGizmos()
        {
            // MoveNext runs the iterator only up to its first yield, so each gizmo draw rebuilds
            // EdgesList once and then draws it in green.
            this.RefreshEdges().MoveNext();
            foreach (var edge in EdgesList)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(edge.Vertice1.transform.position, edge.Vertice2.transform.position);
            }
        }

        System.Collections.IEnumerator RefreshEdges()
        {
            while (true)
            {
                BuildEdgesList();
                yield return new WaitForSeconds(1f);
            }
        }

        void Start()
        {
            GenerateRandomGraph(edgesToRemove);
        }
    }
}
