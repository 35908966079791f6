/*
 * Moves a character by a requested step, casting rays from its collider edges to shorten or bend
 * the step and then translating its transform directly. Move runs the horizontal check, which may
 * turn the step into a slope climb, then the downhill descent, then the vertical check, and each
 * one works on the step the previous one produced. The collisionInfo flags are the shared result,
 * read by later checks and by callers.
 */
using UnityEngine;

public class CharacterCollision : CollisionBase
{
    /// <summary>
    /// Steepest slope, in degrees from straight up, that the lowest horizontal ray will climb;
    /// anything steeper is treated as a wall.
    /// </summary>
    [SerializeField, Range(1f, 89f)]
    private float maxSlopeAngle = 70f;
    /// <summary>
    /// Only slopes strictly shallower than this are followed downward by DoDescend; steeper ones
    /// are left to the vertical check.
    /// </summary>
    [SerializeField, Range(1f, 89f)]
    private float maxDescendAngle = 70f;
    [Space(10)]
    [SerializeField]
    private bool showRay;
    public CollisionInfo collisionInfo;


    public bool enableCharacterCollision = true;
    public bool enableTerrainCollision = true;
    public bool enableMove = true;

    /// <summary>
    /// Pass needResetCollisionInfo false to keep the flags and slope angles from a previous call;
    /// standingOnPlatform forces below on after moving, even without a ray hit.
    /// </summary>
    public void Move(Vector2 moveAmount, bool standingOnPlatform = false, bool needResetCollisionInfo = true)
    {
        if (!enableMove)
        {
            return;
        }

        UpdateRayOrigins();
        CalcRaySpacing();

        if (needResetCollisionInfo)
        {
            collisionInfo.Reset();
        }


        // Check
        if (moveAmount.x != 0)
        {
            HorizontalCheck(ref moveAmount);
        }

        // Runs before VerticalCheck so that a downhill step is bent onto the slope before its
        // vertical part is clamped.
        if (moveAmount.y < 0 && moveAmount.x != 0)
        {
            DoDescend(ref moveAmount);
        }

        if (moveAmount.y != 0)
        {
            VerticalCheck(ref moveAmount);
        }

        transform.Translate(moveAmount);

        if (standingOnPlatform)
        {
            collisionInfo.below = true;
        }
    }


    private void HorizontalCheck(ref Vector2 moveAmount)
    {
        float dir = Mathf.Sign(moveAmount.x);
        // Rays reach skinWidth past the step, and each hit subtracts skinWidth from its distance
        // to get the allowed movement.
        float rayLength = Mathf.Abs(moveAmount.x) + skinWidth;

        for (int i = 0; i < horizontalRayCount; i++)
        {
            Vector2 rayOrigin = ((dir == 1) ? raycastOrigins.buttomRight : raycastOrigins.buttomLeft) + Vector2.up * (i * horizontalRaySpacing);
            LayerMask mask = terrainLayer;
            if (enableCharacterCollision)
            {
                mask = mask | characterLayer;
            }
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, dir * Vector2.right, rayLength, mask);
            if (hit)
            {
                // A terrain hit at distance 0 means the ray began inside terrain, so it is skipped
                // and overlapping terrain does not block; character hits at distance 0 still
                // block.
                if(hit.distance == 0 && (terrainLayer & (1 << hit.collider.gameObject.layer)) != 0)
                {
                    continue;
                }
                float slopeAngle = Vector2.Angle(Vector2.up, hit.normal);
                if (i == 0 && slopeAngle <= maxSlopeAngle)
                {
                    float distanceToSlopeStart = 0;
                    // On a new slope, the flat gap before it is removed so DoClimb bends only the
                    // part of the step that lies on the slope, then the gap is added back: a step
                    // of 0.3 with a gap of 0.1 climbs 0.2.
                    if (slopeAngle != collisionInfo.prevSlopeAngle)
                    {
                        distanceToSlopeStart = hit.distance - skinWidth;
                        moveAmount.x -= distanceToSlopeStart * dir;
                    }
                    DoClimb(ref moveAmount, slopeAngle);
                    moveAmount.x += distanceToSlopeStart * dir;
                }

                if (!collisionInfo.climbing || slopeAngle > maxSlopeAngle)
                {
                    // A wall clamps the step to the gap and shortens the ray, so higher rays only
                    // catch nearer obstacles.
                    moveAmount.x = (hit.distance - skinWidth) * dir;
                    rayLength = hit.distance;

                    if (collisionInfo.climbing)
                    {
                        // If a wall stops a climb, y is rebuilt from the shortened x so the step
                        // stays on the slope line.
                        moveAmount.y = Mathf.Tan(collisionInfo.currSlopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x);
                    }

                    collisionInfo.left = dir == -1;
                    collisionInfo.right = dir == 1;
                }
            }
        }
    }

    private void VerticalCheck(ref Vector2 moveAmount)
    {
        float dir = Mathf.Sign(moveAmount.y);
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = (dir == 1) ? raycastOrigins.topLeft : raycastOrigins.buttomLeft;
            // Shifting by moveAmount.x casts the ray from where the horizontal step will leave the
            // character.
            rayOrigin += Vector2.right * (i * verticalRaySpacing + moveAmount.x);
            LayerMask mask = terrainLayer;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, dir * Vector2.up, rayLength, mask);
            if(showRay)
            {
                Debug.DrawLine(rayOrigin, rayOrigin + Vector2.up * dir * 0.5f, Color.red);
            }
            

            if (hit)
            {
                moveAmount.y = (hit.distance - skinWidth) * dir;
                rayLength = hit.distance;

                if (collisionInfo.climbing)
                {
                    // Hitting a ceiling mid-climb shortens y, so x is cut to match: x = y /
                    // tan(angle).
                    moveAmount.x = moveAmount.y / Mathf.Tan(collisionInfo.currSlopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveAmount.x);
                }

                if(!collisionInfo.below)
                {
                    collisionInfo.below = dir == -1;
                }
                
                
                collisionInfo.above = dir == 1;
            }
        }
    }

    private void DoClimb(ref Vector2 moveAmount, float slopeAngle)
    {
        float moveDistance = Mathf.Abs(moveAmount.x);
        float dir = Mathf.Sign(moveAmount.x);
        float climbAmount = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
        // Climbs only if the slope lifts the character at least as much as its own upward step
        // does; a jump that rises faster keeps its step. At 45° with distance 1, this gives x
        // 0.707 and y 0.707.
        if (climbAmount >= moveAmount.y)
        {
            moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * dir;
            moveAmount.y = climbAmount;
            collisionInfo.below = true;
            collisionInfo.climbing = true;
            collisionInfo.currSlopeAngle = slopeAngle;
        }
        else
        {
            print("Jump on slope");
        }

    }

    private void DoDescend(ref Vector2 moveAmount)
    {
        float dir = Mathf.Sign(moveAmount.x);
        Vector2 rayOrigin = (dir == -1) ? raycastOrigins.buttomRight : raycastOrigins.buttomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, Mathf.Infinity, terrainLayer);
        if(showRay)
        {
            Debug.DrawLine(rayOrigin, rayOrigin + Vector2.down * 0.5f, Color.yellow);
        }
        
        if (hit)
        {
            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

            if (slopeAngle != 0 && slopeAngle < maxDescendAngle)
            {
                // A normal whose x sign matches the move direction means the ground drops away
                // ahead.
                if (Mathf.Sign(hit.normal.x) == dir)
                {
                    // Snaps only if the ground lies within the drop the slope makes over this step
                    // (using at least 0.02 of horizontal movement), so ground far below is
                    // ignored.
                    if (hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Max(0.02f, Mathf.Abs(moveAmount.x)))
                    {
                        float moveDistance = Mathf.Abs(moveAmount.x);
                        float descendAmount = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
                        moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * dir;
                        moveAmount.y -= descendAmount;
                        collisionInfo.currSlopeAngle = slopeAngle;
                        collisionInfo.descending = true;
                        collisionInfo.below = true;
                    }
                }
            }
        }
    }

    public bool IsStandingOn(PlatformController platform)
    {
        for(int i = 0; i < verticalRayCount; i++)
        {
            RaycastHit2D hit = Physics2D.Raycast(raycastOrigins.buttomLeft + Vector2.right * (i * verticalRaySpacing), -Vector2.up, 0.5f, terrainLayer);
            if(hit && hit.transform == platform.transform)
            {
                return true;
            }
        }
        return false;
    }

    [System.Serializable]
    public struct CollisionInfo
    {
        public bool left, right;
        public bool below, above;
        public bool climbing;
        public bool descending;

        public float prevSlopeAngle;
        public float currSlopeAngle;


        public void Reset()
        {
            left = right = below = above = false;
            climbing = descending = false;
            // Keeping the last call's angle lets HorizontalCheck tell a new slope from the one
            // already being climbed.
            prevSlopeAngle = currSlopeAngle;
            currSlopeAngle = 0;
        }
    }
}
