/*
 * Spawns keys, heals and one collection item at random ItemPoint spots. ItemPoints fill KPoints,
 * HPoints and CPoints in their own Awake, and GenerateAll uses them up in a fixed order: keys,
 * then heals, then the collection item, so keys get first pick. One point may sit in several
 * lists, and its shared Occupied flag keeps later passes off spots that are already taken.
 * OnGeneratedAll fires after the three passes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemManager : MonoBehaviour 
{
    [Range(1,99)]
    [Tooltip("Количество ключей генерируемых на карте")]
    [Header("Counts")]
    public int KeyCount = 1;
    
    [Range(1, 99)]
    [Tooltip("Количество хилок генерируемых на карте")]
    public int HealCount = 1;

    [Header("Prefab Arrays")]
    [SerializeField]
    public List<GameObject> Keys;
    [SerializeField]
    public List<GameObject> Heals;

    public GameObject CollectItem;

    public LayerMask TakeLayerMask;

    [Range(0.1f, 10f)]
    public float KeyRange = 2f;
    [Range(0.1f, 3f)]
    public float HealRange = 1.5f;

    [HideInInspector]
    public List<ItemPoint> KPoints;
    [HideInInspector]
    public List<ItemPoint> HPoints;
    [HideInInspector]
    public List<ItemPoint> CPoints;

    [HideInInspector] 
    public bool CollectItemSpawned;

    [HideInInspector]
    public int SpawnedKeys;
    [HideInInspector]
    public int CheckedPoints;

    public event Action OnGeneratedAll;

    [HideInInspector]
    public PlayerScript Player;

    public void GenerateAll()
    {
        Player = FindObjectOfType<PlayerScript>();
        // Any zero count or empty prefab list stops the whole pass, so no heals and no collection
        // item are spawned either.
        if (KeyCount <= 0 || HealCount <= 0 || Keys.Count <= 0 || Heals.Count <= 0)
        {
            Debug.LogError("Какой то массив с префабами ключей/хилок пуст, или указано число ключей <= 0");
            return;
        }

        // SpawnedKeys is raised only once.
        GenerateItems(KPoints, Keys, KeyCount, KeyRange,typeof(KeyScript));
        SpawnedKeys++;
        GenerateItems(HPoints, Heals, HealCount, HealRange,typeof(HealScript));
        GenerateCollectionItem(CPoints);
        if (OnGeneratedAll != null)
            OnGeneratedAll();
    }

    /// <summary>
    /// Places up to Count copies from items at random free points and cycles through the prefabs in
    /// order: with 3 prefabs and Count 5 it uses indices 0,1,2,0,1. Points are removed from the
    /// caller's list as they are used or found occupied, so the list shrinks. If it runs out first,
    /// fewer than Count items appear and nothing is logged.
    /// </summary>
    public void GenerateItems(IList<ItemPoint> points, IList<GameObject> items, int Count, float ItemRange, Type type)
    {
        int spawnCount = 0;
        int spawnIndex = 0;

        if (points.Count == 0)
        {
            return;
        }

        while (spawnCount < Count)
        {
            if (points.Count == 0)
            {
                return;
            }

            int randomPoint = UnityEngine.Random.Range(0, points.Count);
            if (points[randomPoint].Occupied)
            {
                points.RemoveAt(randomPoint);
                continue;
            }
            GameObject item =
                (GameObject)
                    Instantiate(items[spawnIndex], points[randomPoint].CachedTransform.position,
                        points[randomPoint].CachedTransform.rotation);
            // Marks the point for any other list it also belongs to; this list drops it just
            // below.
            points[randomPoint].Occupied = true;
            // The chosen point is at distance 0 from the new item, so with any positive range it
            // is removed here. Every other point closer than ItemRange goes too: KeyRange 2 drops
            // points less than 2 units away, a squared distance below 4.
            DeleteClosest(item.transform, points, ItemRange);
            spawnCount++;
            spawnIndex++;
            if (spawnIndex >= items.Count)
            {
                spawnIndex = 0;
            }
        }
    }

    /// <summary>
    /// Compares squared distances with Range squared, which avoids a square root. After RemoveAt
    /// the index steps back, so the element that shifted into slot i is still checked.
    /// </summary>
    private void DeleteClosest(Transform source, IList<ItemPoint> points, float Range)
    {
        for (int i = 0; i < points.Count; i++)
        {
            if (AdditionalFunctionality.SqrDistanceTo(points[i].transform.position, source.position) < (Range*Range))
            {
                points.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Despite the loop, at most one collection item is spawned. spawnCount rises once the first
    /// free point is found, even if nothing was created there.
    /// </summary>
    public void GenerateCollectionItem(IList<ItemPoint> points)
    {
        int spawnCount = 0;
        while(spawnCount < 1)
        {
            if (points.Count == 0)
            {
                Debug.LogError("Точек меньше чем объектов, или генерация закончена");
                return;
            }

            int randomPoint = UnityEngine.Random.Range(0, points.Count);
            if (points[randomPoint].Occupied)
            {
                points.RemoveAt(randomPoint);
                continue;
            }
            if (CollectionManagerBase.Items != null)
            {
                // Keeps only collection items whose ItemId is not a key in
                // SaveManager.CollectedItems. If every item has been collected, nothing spawns and
                // the point stays free.
                var items =
                    CollectionManagerBase.Items.Where(
                        collectionItem => SaveManager.CollectedItems.All(pair => pair.Key != collectionItem.ItemId))
                        .ToList();
                if (items.Count > 0)
                {
                    GameObject item =
                    (GameObject)
                        Instantiate(CollectItem, points[randomPoint].transform.position, points[randomPoint].transform.rotation);
                
                    CollectionItem colItem = items[UnityEngine.Random.Range(0, items.Count)];
                    item.GetComponent<CollectItemScript>().ItemId = colItem.ItemId;
                    points[randomPoint].Occupied = true;
                }
            }
            spawnCount++;
        }
    }
}
