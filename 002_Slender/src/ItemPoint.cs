/*
 * Marks a spot where items may spawn. In Awake it registers with the scene's ItemManager: it
 * raises CheckedPoints and joins KPoints, CPoints and HPoints according to its flags, so one point
 * can appear in several lists. The manager sets Occupied when it places something here.
 */
using UnityEngine;

public class ItemPoint : MonoBehaviour
{
    public bool Keys = true;
    public bool RandomYRotation = false;
    public bool CollectItems = false;
    public bool Heals = false;
    [HideInInspector]
    public ItemManager IManager;
    [HideInInspector]
    public bool ShowName;

    [HideInInspector]
    public bool Occupied;

    private Transform _cachedTransform;

    public Transform CachedTransform
    {
        get { return _cachedTransform; }
    }

    void Awake()
    {
        _cachedTransform = gameObject.transform;
        IManager = FindObjectOfType<ItemManager>();
        if (RandomYRotation)
        {
            // Random.Range with ints excludes the upper bound, so this gives whole degrees from 0
            // to 358.
            gameObject.transform.rotation = Quaternion.Euler(0, Random.Range(0, 359), 0);
        }
        if (IManager != null)
        {
            IManager.CheckedPoints++;
            if(Keys)
                IManager.KPoints.Add(this);
            if (CollectItems)
                IManager.CPoints.Add(this);
            if (Heals)
                IManager.HPoints.Add(this);
            if (!Keys && !CollectItems && !Heals)
            {
                Debug.LogError(name + " НИЧЕГО не генерирует!!!");
            }
        }
    }

    void OnEnable()
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, 0.1f);
    }
}
