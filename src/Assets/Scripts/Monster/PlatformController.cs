/*
 * Moves an elevator platform vertically between startPos and endPos and carries or pushes the
 * characters it touches. StartMove or Setup fixes the two ends, and UpdatePos is then called with
 * a progress value each frame. UpdatePos finds passengers by raycasting from the platform edges,
 * moves the passengers flagged to go first, translates the platform and then moves the rest. Each
 * passenger moves through its own CharacterCollision, which is looked up once and kept in a
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlatformController : CollisionBase
{
    public Elevator elevator;
    public LayerMask passengerMask;
    /// <summary>
    /// Last movement divided by deltaTime, in units per second. The Elevator zeroes it on arrival.
    /// </summary>
    public Vector2 velocity;
    [Space(10)]
    [SerializeField] bool showRay;

    private Vector3 startPos;
    private Vector3 endPos;
    private Dictionary<Transform, CharacterCollision> passengerDictionary 
        = new Dictionary<Transform, CharacterCollision>();

    /// <summary>
    /// Rebuilt by every EvaluatePassengers call, so MovePassengers needs that call to run first.
    /// </summary>
    private List<PassengerInfo> passengerInfos;

    private void LateUpdate()
    {
    }


    public void StartMove(Vector2 endPos)
    {
        // The start is the platform's current position, so a trip interrupted partway restarts
        // from where it stopped.
        startPos = transform.position;
        this.endPos = endPos;

    }

    public void Setup(Vector3 start, Vector3 end)
    {
        startPos = start;
        endPos = end;
    }

    public void UpdatePos(float t)
    {
        UpdateRayOrigins();
        // Only the y of the interpolated point is used, so the platform does not move sideways
        // here. Example: start y 0, end y 10, t 0.5 and a current y of 4.8 give a move of 0.2 up.
        Vector2 moveAmount = Vector2.up * (Vector2.Lerp(startPos, endPos, t).y - transform.position.y);
        velocity = moveAmount / Time.deltaTime;
        
        // Passengers pushed ahead of the platform move before it, so it does not move into them.
        // Riders on a descending platform move after it, so they follow it down.
        EvaluatePassengers(moveAmount);
        MovePassengers(true);
        transform.Translate(moveAmount);
        MovePassengers(false);
    }



    private Vector2 CalcPlatformMoveAmount(float percent)
    {
        Vector2 moveAmount = Vector2.Lerp(startPos, endPos, percent)
            - (Vector2)transform.position;
        velocity = moveAmount / Time.deltaTime;
        return moveAmount;
    }


    private void MovePassengers(bool beforeMovePlatform)
    {
        foreach (PassengerInfo passenger in passengerInfos)
        {
            // A CharacterCollision is looked up once per transform and cached, and the entry stays
            // after the passenger leaves.
            if (!passengerDictionary.ContainsKey(passenger.transform))
            {
                passengerDictionary.Add(passenger.transform,
                    passenger.transform.GetComponent<CharacterCollision>());
            }

            if (passenger.moveBeforePlatform == beforeMovePlatform)
            {
                // Any player moved in this pass records this platform as its standingPlatform.
                if (passenger.transform.TryGetComponent(out PlayerController player))
                {
                    player.standingPlatform = this;
                }
                passengerDictionary[passenger.transform].Move(
                    passenger.moveAmount,
                    passenger.isStandingOnPlatform);
            }
        }
    }

    private void EvaluatePassengers(Vector2 moveAmount)
    {
        HashSet<Transform> touchTransforms = new HashSet<Transform>();

        passengerInfos = new List<PassengerInfo>();

        // Mathf.Sign gives 1 for 0, so a move with no y part counts as upward in the checks below.
        float directionX = Mathf.Sign(moveAmount.x);
        float directionY = Mathf.Sign(moveAmount.y);

        // vertically moving platform
        if (moveAmount.y != 0)
        {
            // The rays reach one move length plus the skin, so anything the platform would touch
            // this frame is caught.
            float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;

            for (int i = 0; i < verticalRayCount; i++)
            {
                // The rays start at the leading edge, which is the bottom when going down and the
                // top when going up, spaced verticalRaySpacing apart from the left.
                Vector2 rayOrigin = directionY == -1 ? raycastOrigins.buttomLeft
                    : raycastOrigins.topLeft;

                rayOrigin += Vector2.right * verticalRaySpacing * i;


                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin,
                    Vector2.up * directionY,
                    rayLength,
                    passengerMask);

                if (showRay)
                {
                    Debug.DrawLine(rayOrigin, rayOrigin + Vector2.up * directionY * 0.5f, Color.red);
                }

                if (hits != null)
                {
                    foreach (var hit in hits)
                    {
                        // touchTransforms keeps one entry per character across all three scans,
                        // and the first scan to hit a character sets its movement.
                        if (!touchTransforms.Contains(hit.transform))
                        {
                            touchTransforms.Add(hit.transform);

                            // Only characters above a rising platform are carried sideways with
                            // it. The vertical push is the move minus the gap to the character,
                            // which is hit.distance less skinWidth. Example: a 0.2 move up with a
                            // 0.085 gap pushes the character 0.115.
                            float pushX = directionY == 1 ? moveAmount.x : 0;
                            float pushY = moveAmount.y - (hit.distance - skinWidth) * directionY;

                            PassengerInfo passenger = new PassengerInfo()
                            {
                                transform = hit.transform,
                                moveAmount = new Vector2(pushX, pushY),
                                isStandingOnPlatform = directionY == 1,
                                moveBeforePlatform = true
                            };
                            passengerInfos.Add(passenger);
                        }
                    }
                }
            }
        }


        // 這個 if 無條件進就會batching
        // 會受親家layer影響
        if (moveAmount.x != 0)
        {
            // Characters beside the leading side are pushed by the move minus their gap and are
            // not treated as standing on the platform.
            float rayLength = Mathf.Abs(moveAmount.x) + skinWidth;

            for (int i = 0; i < horizontalRayCount; i++)
            {
                Vector2 rayOrigin = directionX == -1 ? raycastOrigins.buttomLeft
                    : raycastOrigins.buttomRight;

                rayOrigin += Vector2.up * (horizontalRaySpacing * i);


                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin,
                    Vector2.right * directionX,
                    rayLength,
                    passengerMask);

                if (showRay)
                {
                    Debug.DrawLine(rayOrigin, rayOrigin + Vector2.right * 0.5f * directionX, Color.red);
                }
                if (hits != null)
                {
                    foreach (var hit in hits)
                    {
                        if (!touchTransforms.Contains(hit.transform))
                        {
                            touchTransforms.Add(hit.transform);

                            float pushX = moveAmount.x - (hit.distance - skinWidth) * directionX;
                            float pushY = 0;


                            PassengerInfo passenger = new PassengerInfo()
                            {
                                transform = hit.transform,
                                moveAmount = new Vector2(pushX, pushY),
                                isStandingOnPlatform = false,
                                moveBeforePlatform = true
                            };
                            passengerInfos.Add(passenger);
                        }
                    }
                }
            }
        }


        // when player is on top of the platform 
        // (& already on the platform (but this check is checked by depth above))
        if (directionY == -1)
        {
            // On a descending platform, short upward rays from the top edge find riders. Each
            // rider gets the full move after the platform has moved, so it stays on the platform
            // instead of being left behind.
            for (int i = 0; i < verticalRayCount; i++)
            {
                Vector2 rayOrigin = raycastOrigins.topLeft + (i * verticalRaySpacing * Vector2.right);

                RaycastHit2D[] hits = Physics2D.RaycastAll(rayOrigin,
                    Vector2.up,
                    0.024999999f,
                    passengerMask);

                if (showRay)
                {
                    Debug.DrawLine(rayOrigin, rayOrigin + Vector2.up * 0.5f, Color.red);
                }

                if (hits != null)
                {
                    foreach (var hit in hits)
                    {
                        if (!touchTransforms.Contains(hit.transform))
                        {
                            touchTransforms.Add(hit.transform);

                            PassengerInfo passenger = new PassengerInfo()
                            {
                                transform = hit.transform,
                                moveAmount = moveAmount,
                                isStandingOnPlatform = true,
                                moveBeforePlatform = false,
                            };
                            passengerInfos.Add(passenger);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One passenger's planned move for this frame: the offset, whether it counts as standing on
    /// the platform, and whether it moves before the platform.
    /// </summary>
    private struct PassengerInfo
    {
        public Transform transform;
        public Vector2 moveAmount;
        public bool isStandingOnPlatform;
        public bool moveBeforePlatform;
    }
}
