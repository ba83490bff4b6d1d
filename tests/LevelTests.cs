/*
 * Checks the generated Antehall level. It covers which doors close, that the node graph stays
 * connected, and where keys, heals and the collectible land. It also checks that a character
 * controller is blocked only at closed doors, and that a path across the map keeps to waypoints. A
 * second test fills the collection before the level runs and expects no collectible. Resources
 * lists the door controllers under the Doors object.
 */
using System.Linq;
using Pathfinding;
using Slender.LevelGenerator;
using UnityEngine;
using Xunit;

public class LevelGenerationTests
{
    [Fact]
    public void DoorwaysAreCutWhileEveryRoomStaysReachableAndItemsAreSpread()
    {
        // A layout with a closed door: a third of layouts close none.
        do Game.Level(); while (Resources.Doors.All(d => d.Linked));
        var nodes = Object.FindObjectsOfType<GraphNode>();
        Assert.True(Game.Find<GraphNodeManager>().CheckGraphConnectivity());
        // The sum of LinkedNodes over all nodes must be eight in this layout.
        Assert.Equal(8, nodes.Sum(n => n.LinkedNodes.Count));
        foreach (var door in Resources.Doors)
        {
            // An unlinked door is active, with its cut waypoints and item points active and the
            // waypoints tagged Waypoint. A linked door hides all of them and untags the waypoints.
            Assert.Equal(!door.Linked, door.gameObject.activeSelf);
            Assert.All(door.CuttedWaypoints, w => Assert.Equal(!door.Linked, w.gameObject.activeSelf));
            Assert.All(door.CuttedWaypoints, w => Assert.Equal(door.Linked ? "Untagged" : "Waypoint", w.tag));
            Assert.All(door.CuttedItemPoints, p => Assert.Equal(!door.Linked, p.gameObject.activeSelf));
        }

        var manager = Game.Find<ItemManager>();
        var points = Object.FindObjectsOfType<ItemPoint>();
        // Each T must sit exactly on an ItemPoint and lie at least range from every other T; for
        // example, two keys 3 apart fail a KeyRange of 4.
        void Spread<T>(int count, float range) where T : PickableItem
        {
            var items = Object.FindObjectsOfType<T>();
            Assert.Equal(count, items.Length);
            Assert.All(items, i => Assert.Contains(points, p => p.transform.position == i.transform.position));
            foreach (var a in items)
                foreach (var b in items.Where(b => b != a))
                    Assert.True(Vector3.Distance(a.transform.position, b.transform.position) >= range);
        }
        Spread<KeyScript>(manager.KeyCount, manager.KeyRange);
        Spread<HealScript>(manager.HealCount, manager.HealRange);
        // A range of 0 lets the distance check pass for the single collectible.
        Spread<CollectItemScript>(1, 0);
        Assert.Contains(CollectionManagerBase.Items, i => i.ItemId == Game.Find<CollectItemScript>().ItemId);
        Assert.True(Game.Active("ItemFrame"));
        Assert.False(Game.Active("KeyIcon"));

        var controller = Game.Find<CharacterController>();
        foreach (var door in Resources.Doors)
        {
            // A collider thinner than 1 on x is crossed by walking along x, otherwise along z.
            var across = door.GetComponent<BoxCollider>().size.x < 1 ? Vector3.right : Vector3.forward;
            var middle = new Vector3(door.transform.position.x, 1, door.transform.position.z);
            controller.transform.position = middle - across * 1.5f;
            // Starting 1.5 before the middle, 45 moves of 0.07 add up to 3.15, so an unblocked
            // walk ends 1.65 past the middle. Only linked doors may let it get more than 1 past.
            for (int i = 0; i < 45; i++) controller.Move(across * 0.07f);
            Assert.Equal(door.Linked, Vector3.Dot(controller.transform.position - middle, across) > 1);
        }
        controller.transform.position = new Vector3(3, 1, 1);
        // Moving -0.5, 0, -2 from 3, 1, 1 must end at 2.5, 1, 1: the z part is blocked while the x
        // part still applies.
        controller.Move(new Vector3(-0.5f, 0, -2));
        Assert.Equal(new Vector3(2.5f, 1, 1), controller.transform.position);

        // A path between opposite corners must end on the target and pass only through
        // Waypoint-tagged positions.
        var path = Game.Find<Seeker>().StartPath(new Vector3(0.75f, 0.3f, 0.75f), new Vector3(11.25f, 0.3f, 11.25f));
        Assert.Equal(new Vector3(11.25f, 0.3f, 11.25f), path.vectorPath.Last());
        var waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
        Assert.All(path.vectorPath, p => Assert.Contains(waypoints, w => w.transform.position == p));
    }

    [Fact]
    public void NoCollectibleSpawnsWhenTheCollectionIsComplete()
    {
        Game.Start("Antehall Scene");
        // The ids are marked after Start has saved but before Host.Run, so the level spawns after
        // they are set.
        foreach (var item in new[] { "locket", "doll", "diary" }) SaveManager.CollectedItems[item] = false;
        Host.Run(0.2f);
        Assert.Empty(Object.FindObjectsOfType<CollectItemScript>());
        Assert.False(Game.Active("ItemFrame"));
    }
}

/// <summary>The level's doors, shown or hidden.</summary>
static class Resources
{
    public static RandomDoorController[] Doors
    {
        get
        {
            // Rebuilt on every get, in child order; a child without RandomDoorController gives a
            // null entry.
            var doors = Game.Named("Doors").transform;
            return Enumerable.Range(0, doors.childCount).Select(i => doors.GetChild(i).gameObject.GetComponent<RandomDoorController>()).ToArray();
        }
    }
}
