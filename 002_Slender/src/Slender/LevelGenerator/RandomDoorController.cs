/*
 * Shows or hides one door object depending on whether the random graph kept the link between its
 * two nodes, and withdraws the waypoints and item points tied to it. Each door raises MaxDoorCount
 * in Awake and hooks onRandomGraphGenerated in OnEnable, which Unity runs for scene objects before
 * GraphNodeManager.Start builds the graph. Every handler raises DoorCount. The handler that brings
 * it up to MaxDoorCount rescans the A* graph and starts item generation, so all pruning is
 * finished first.
 */
using System.Linq;
using UnityEngine;

namespace Slender.LevelGenerator
{
    public class RandomDoorController : MonoBehaviour
    {
        public GraphNode Node1 = null;

        public GraphNode Node2 = null;

        public WayPoint[] CuttedWaypoints;

        public ItemPoint[] CuttedItemPoints;


        [HideInInspector]
        public GraphNodeManager GNManager;

        public enum EDoorDeletedThen
        {
            Visible,
            Invisible
        }

        public EDoorDeletedThen DoorClosedThen = EDoorDeletedThen.Visible;

        public void Bind(GraphNode node1, GraphNode node2)
        {
            this.Node1 = node1;
            this.Node2 = node2;
        }

        /// <summary>
        /// True only when each node lists the other, meaning the edge survived GenerateRandomGraph.
        /// </summary>
        public bool Linked
        {
            get { return this.Node1.LinkedNodes.Contains(this.Node2) && this.Node2.LinkedNodes.Contains(this.Node1); }
        }

        void Awake()
        {
            this.GNManager = FindObjectOfType<GraphNodeManager>();
            this.GNManager.MaxDoorCount++;
        }

        void OnEnable()
        {
            this.GNManager.onRandomGraphGenerated += () =>
            {
                this.GNManager.DoorCount++;
                // DoorClosedThen decides which outcome shows the object. Visible keeps it active
                // when the link was cut and hides it when the link remains; Invisible does the
                // opposite.
                if (!this.Linked)
                {
                    if (this.DoorClosedThen == EDoorDeletedThen.Visible)
                    {
                        this.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (this.DoorClosedThen == EDoorDeletedThen.Visible)
                    {
                        this.gameObject.SetActive(false);
                    }
                    else
                    {
                        this.gameObject.SetActive(true);
                    }

                    if (this.CuttedWaypoints.Length > 0)
                    {
                        foreach (var CuttedWaypoint in CuttedWaypoints)
                        {
                            if (CuttedWaypoint != null)
                            {
                                // Detaching the waypoint first lets it be deactivated on its own,
                                // apart from its former parent.
                                CuttedWaypoint.transform.parent = null;
                                CuttedWaypoint.tag = "Untagged";
                                CuttedWaypoint.gameObject.SetActive(false);
                            }
                        }
                    }

                    if (CuttedItemPoints.Length > 0)
                    {
                        var itemManager = FindObjectOfType<ItemManager>();
                        foreach (var cuttedItemPoint in CuttedItemPoints)
                        {
                            if (cuttedItemPoint != null)
                            {
                                cuttedItemPoint.gameObject.SetActive(false);
                                // Undoes the CheckedPoints increment the point made in its own
                                // Awake and takes it out of every ItemManager list, so GenerateAll
                                // cannot place an item there.
                                itemManager.CheckedPoints--;
                                if (itemManager.HPoints.Contains(cuttedItemPoint))
                                {
                                    itemManager.HPoints.Remove(cuttedItemPoint);
                                }
                                if (itemManager.KPoints.Contains(cuttedItemPoint))
                                {
                                    itemManager.KPoints.Remove(cuttedItemPoint);
                                }
                                if (itemManager.CPoints.Contains(cuttedItemPoint))
                                {
                                    itemManager.CPoints.Remove(cuttedItemPoint);
                                }
                            }
                        }
                    }
                }
                // With three doors, the third handler to run sees 3 == 3 and triggers the scan and
                // GenerateAll.
                if (this.GNManager.DoorCount == this.GNManager.MaxDoorCount)
                {
                    AstarPath.active.Scan();
                    FindObjectOfType<ItemManager>().GenerateAll();
                }
            };
        }
    }
}
