/*
 * Base for raycast-driven box colliders that lays rays evenly across a collider shrunk inward by
 * skinWidth on every side. Awake computes the gap between neighbouring rays once. Subclasses call
 * UpdateRayOrigins to refresh the four corner points from the collider's current bounds before
 * casting from them.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CollisionBase : MonoBehaviour
{
    protected struct RaycastOrigins {
        public Vector2 topLeft, topRight;
        public Vector2 buttomLeft, buttomRight;
    }
    
    /// <summary>
    /// Each side of the bounds is pulled in by this amount before ray positions are computed.
    /// </summary>
    public const float skinWidth = 0.005f;

    [SerializeField]
    protected LayerMask terrainLayer;
    
    [SerializeField]
    protected LayerMask characterLayer;

    [SerializeField, Range(2, 14)]
    protected int horizontalRayCount;
    
    [SerializeField, Range(2, 14)]
    protected int verticalRayCount;
    
    protected RaycastOrigins raycastOrigins;

    protected BoxCollider2D boxCollider;

    protected float horizontalRaySpacing;
    protected float verticalRaySpacing;

    protected virtual void Awake() {
        boxCollider = GetComponent<BoxCollider2D>();
        CalcRaySpacing();
    }

    protected void CalcRaySpacing() {
        Bounds bounds = boxCollider.bounds;
        bounds.Expand(-2 * skinWidth);

        // At least two rays per side keeps the divisor below at one or more.
        horizontalRayCount = Mathf.Max(2, horizontalRayCount);
        verticalRayCount   = Mathf.Max(2, verticalRayCount);

        // A box 1 unit tall shrinks to 0.99; with 4 horizontal rays that gives a spacing of 0.33.
        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing   = bounds.size.x / (verticalRayCount - 1);
    }

    /// <summary>
    /// Spacing is only set in Awake, so if the collider is resized later, CalcRaySpacing must be
    /// called again.
    /// </summary>
    protected void UpdateRayOrigins() {
        Bounds bounds = boxCollider.bounds;

        bounds.Expand(-2 * skinWidth);

        raycastOrigins.buttomLeft  = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.buttomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft     = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight    = new Vector2(bounds.max.x, bounds.max.y);
    }
}
