/*
 * Undirected edge between two GraphNodes. == treats (A,B) and (B,A) as the same edge, counts the
 * same reference or two nulls as equal and a single null as unequal; Equals forwards to it.
 */
using UnityEngine;

namespace Slender.LevelGenerator
{
    public class GraphEdge
    {
        public GraphNode Vertice1;
        public GraphNode Vertice2;

        public bool Equals(GraphEdge obj)
        {
            return this == obj;
        }

        public static bool operator ==(GraphEdge n1, GraphEdge n2)
        {
            if (System.Object.ReferenceEquals(n1, n2)) return true;
            if (((object)n1 == null) || ((object)n2 == null)) return false;

            return (n1.Vertice1 == n2.Vertice1 && n1.Vertice2 == n2.Vertice2) ||
                   (n1.Vertice1 == n2.Vertice2 && n1.Vertice2 == n2.Vertice1);
        }

        public static bool operator !=(GraphEdge n1, GraphEdge n2)
        {
            return !(n1 == n2);
        }
    }
}
