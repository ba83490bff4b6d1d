/*
 * Caches its transform on enable and draws a sphere gizmo of radius 0.1. The gizmo is white by
 * default and ChangeColor can change its color.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour 
{
    private Transform _cachedTransform;
    private Color gizmoColor = Color.white;

    public Transform CachedTransform
    {
        get { return _cachedTransform; }
    }

    void OnEnable()
    {
        _cachedTransform = gameObject.transform;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = gizmoColor;
        Gizmos.DrawSphere(transform.position, 0.1f);
    }

    public void ChangeColor(Color color)
    {
        gizmoColor = color;
    }
}
