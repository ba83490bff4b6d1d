using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CollectionItem
{
    public string ItemId;
    public string Sprite;
}

/// <summary>
/// The catalogue of collectibles; the component in the scene hands its list to Items when it wakes.
/// </summary>
public class CollectionManagerBase : MonoBehaviour
{
    public static List<CollectionItem> Items;

    public List<CollectionItem> CollectionItems;

    void Awake()
    {
        Items = CollectionItems;
    }
}
