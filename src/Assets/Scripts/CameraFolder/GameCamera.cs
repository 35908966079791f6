/*
 * Drives an orthographic camera that follows the player. Each LateUpdate, skipped while a scene
 * switch is running, finds the CameraArea under the player, computes a target position and zoom
 * for the current state, then eases toward them. Idle follows the player using the area's focus,
 * height and bound rules and the mouse aim. LockingOn holds whatever target LockOn set.
 * ZoomingOnPlayer frames a close-up. OnEnable publishes the camera as Engine.gameCamera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
    public enum State {
        Idle, LockingOn, ZoomingOnPlayer
    }

    public State state = State.Idle;
    [SerializeField]
    private PlayerInteractive playerInteractive;

    [SerializeField]
    private Camera cam;

    [Space(10)]
    [SerializeField]
    private float smoothTime = 0.1f;

    [Space(10)]
    [SerializeField]
    private float zoomSize   = 2;

    [SerializeField]
    private float zoomHeightOffset = 1.5f;

    [SerializeField]
    private float playerFaceDirOffset = .3f;

    [SerializeField]
    private float moveSpeed = 3f;

    [SerializeField]
    private float aimZoomSpeed = 3.5f;

    [SerializeField]
    private float maxAimSize = 3f;

    [SerializeField]
    private float minAimSize = 2.4f;
    
    [SerializeField]
    private float maxAimYOffset = 1f;

    [SerializeField]
    private float maxAimXOffset = 3f;

    [SerializeField]
    [Range(0, 1)]
    private float aimPercent = .5f;

    [SerializeField]
    private LayerMask cameraAreaLayer;
    
    private CameraArea currentArea;

    private Vector3 targetPos;
    private float targetZoomSize;
    Vector3 velocity;
    
    /// <summary>
    /// When set, the final step of CalcCameraPos replaces the Idle target zoom with zoomSize.
    /// </summary>
    public bool zoomOnPlayer;

    private void OnEnable() {
        Engine.gameCamera = this;
    }

    private void Start() {
        // The first frame snaps to the target with no easing.
        CalcCameraPos();
        transform.position = targetPos;
        cam.orthographicSize = targetZoomSize;
    }

    private void LateUpdate() {
        if(Engine.Instance.isSceneSwitching)
            return;
        UpdateArea();
        CalcCameraPos();
        UpdatePosAndSize();
    }

    private void UpdatePosAndSize() {
        // SmoothDamp keeps its speed in the velocity field between frames; smoothTime is roughly
        // how long the catch-up takes.
        transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref velocity, smoothTime);
        // update zoom size
        if (state == State.ZoomingOnPlayer) {
            float playerZoomSpeed = 5f;
            // Close-ups change size at a fixed 5 units per second.
            cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, targetZoomSize, playerZoomSpeed * Time.deltaTime);
        }
        else {
            // Shrinking toward a smaller size runs 1.5 times faster: 3.5 becomes 5.25 units per
            // second.
            bool zoomOut = targetZoomSize < cam.orthographicSize;
            cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, targetZoomSize,
                (zoomOut ? aimZoomSpeed * 1.5f : aimZoomSpeed) * Time.deltaTime);
        }
    }

    /// <summary>
    /// The target is pos raised 1.5 units at z -10. zoomSize -1 keeps the current target zoom. With
    /// setMode false the state stays as it is, so in Idle the next CalcCameraPos overwrites this
    /// target.
    /// </summary>
    public void LockOn(Vector3 pos, float zoomSize = 1.8f, bool immdiately = false, bool setMode = true) {
        float distance = 1.5f;
        if (setMode) {
            state = State.LockingOn;
        }
        pos.z = -10;
        targetPos      = pos + (Vector3.up * distance);
        if (zoomSize != -1)
            targetZoomSize = zoomSize;
        if (immdiately) {
            transform.position = targetPos;
            if (zoomSize != -1) {
                cam.orthographicSize = targetZoomSize;
            }
        }
    }

    public void PlayerZoomIn() {
        GameAudio.Instance.Play("cameraZoomIn");
        state = State.ZoomingOnPlayer;
    }

    public void PlayerZoomOut() {
        GameAudio.Instance.Play("cameraZoomOut");
        state = State.Idle;
    }

    private void UpdateArea() {
        // With no player, no area is active.
        if (playerInteractive == null) {
            currentArea = null;
            return;
        }
        // Probes a 0.1-radius circle half a unit above the player on cameraAreaLayer and takes the
        // first collider found.
        var result = Physics2D.OverlapCircle(playerInteractive.transform.position + Vector3.up * .5f, .1f,
            cameraAreaLayer);
        if (result) {
            currentArea = result.GetComponent<CameraArea>();
        }
        else {
            currentArea = null;
        }
    }

    private void CalcCameraPos()
    {
        if (state == State.ZoomingOnPlayer) {
            if (playerInteractive == null)
                return;
            // Close-up target sits zoomHeightOffset above the player with orthographic size 1.
            targetPos      =  (playerInteractive.transform.position + Vector3.up * zoomHeightOffset).WithZ(-10);
            targetZoomSize = 1;
            return;
        }
        if (state == State.LockingOn) {
            // The target set by LockOn is left untouched.
            return;
        }
        if (playerInteractive == null)
            return;

        // Leads the camera in the facing direction: dir * 0.3 units along x.
        int dir = Engine.player.faceDir;
        var playerPos = playerInteractive.transform.position;
        CameraFocusInfo focusInfo;
        BoxCollider2D boxCollider = null;
        if (currentArea) {
            focusInfo = currentArea.focusInfo;
            boxCollider = currentArea.boxCollider;
        }
        else {
            // With no area, the camera sits 1.5 units above the player, with no focus and no
            // bound.
            focusInfo = new CameraFocusInfo {
                focusOn = false,
                levelHeight = playerPos.y + 1.5f
            };
        }
        Vector3 levelPos = new Vector3(playerPos.x + (dir * playerFaceDirOffset), focusInfo.levelHeight, -10);
        if (focusInfo.focusOn) {
            // A focused area ignores its levelHeight and tracks the player's height.
            levelPos.y = playerPos.y + 1.5f;
        }

        if (playerInteractive.isAiming) {
            Vector3 mouseAimPoint = cam.ScreenToWorldPoint(Input.mousePosition);
            // The mouse point is clamped to within maxAimXOffset of the player before blending.
            mouseAimPoint.x = Mathf.Clamp(mouseAimPoint.x, playerPos.x - maxAimXOffset, playerPos.x + maxAimXOffset);
            mouseAimPoint.z = -10;

            targetPos = Vector3.Lerp(levelPos, mouseAimPoint, aimPercent);
            // Keeps vertical aim movement small: with levelPos.y 5 and mouse y 9, the lerp at 0.5
            // gives 7, clamped to 5.25.
            targetPos.y =
                Mathf.Clamp(targetPos.y, levelPos.y - 0.15f, levelPos.y + 0.25f);
            // While aiming, the zoom is at least maxAimSize, and a larger existing target is kept.
            targetZoomSize = Mathf.Max(targetZoomSize, maxAimSize);
        }
        else {
            // The zoom is never smaller than minAimSize, even if the area asks for less.
            targetZoomSize = Mathf.Max(minAimSize, focusInfo.zoomSize);
            if (focusInfo.focusOn) {
                targetPos = new Vector3(currentArea.transform.position.x, playerPos.y + 1.5f, -10);
            }
            else {
                targetPos = levelPos;
            }
        }

        if (focusInfo.hasBound) {
            //update bound info
            print("Has Bound");
            // Half the view width is aspect times orthographic size, and maxAimSize sizes the
            // widest case. At 16:9 and size 3 that is about 5.33, so an area 20 wide centred at 0
            // clamps x to about -4.67..4.67.
            float camBoundOffset = cam.aspect * maxAimSize;
            float areaCenterX = currentArea.transform.position.x;
            float minX = areaCenterX - boxCollider.size.x * 0.5f + camBoundOffset;
            float maxX = areaCenterX + boxCollider.size.x * 0.5f - camBoundOffset;
            targetPos.x = Mathf.Clamp(targetPos.x, minX, maxX);
        }

        if (zoomOnPlayer) {
            targetZoomSize = zoomSize;
        }
    }

    /// <summary>
    /// Snaps the position only, not the zoom, and drops any lock or close-up.
    /// </summary>
    public void SetToTargetPosImmdiately() {
        state = State.Idle;
        CalcCameraPos();
        transform.position = targetPos;
    }

    public void Unlock() {
        state = State.Idle;
    }

    /// <summary>
    /// Draws a red cross at the target position in the editor.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(targetPos + Vector3.down, targetPos + Vector3.up);
        Gizmos.DrawLine(targetPos + Vector3.left, targetPos + Vector3.right);
    }
}
