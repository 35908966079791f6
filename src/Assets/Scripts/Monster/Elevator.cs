/*
 * Runs a multi-level elevator. Call picks a target level and starts a timed sequence that
 * LateUpdate advances through Triggering, Starting, Running and Ending, playing a sound at each
 * step and driving the PlatformController with a 0 to 1 progress value. Update spins a rotator
 * while the elevator is in use, and it fades the two display sprites in while playerStay is set
 * and no trip is running. Each finished trip records currentLevel, which is saved under the guid
 * and restored by snapping the platform to that level.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(WorldAudio))]
public class Elevator : MonoBehaviour, IDataSaver
{
    [SerializeField] private GUID guid;
    /// <summary>
    /// Stays -1 until the first Call.
    /// </summary>
    [HideInInspector] public int targetLevel = -1;
    public WorldAudio audio;
    public bool isUsing = false;
    public bool playerStay = false;
    public LayerMask characterLayer;
    public BoxCollider2D underCheckCollider;

    private List<ElevatorPanel> elevatorPanels = new List<ElevatorPanel>();

    [Header("Settings")]
    [Space(10)]
    [Header("Reference")]
    [SerializeField] private Transform rotator;
    [SerializeField] private PlatformController platform;
    [SerializeField] private ElevatorArea elevatorArea;
    [SerializeField] private SpriteRenderer wDisplayRnder;
    [SerializeField] private SpriteRenderer sDisplayRnder;
    [Space(10)]
    [SerializeField] private Color displayDisableColor;
    [Space(10)]
    public Vector2[] levelPositions;
    private Color wTargetCol;
    private Color sTargetCol;
    private float wAlpha;
    private float sAlpha;
    public int currentLevel;
    private State state;
    private float nextUpdateTime;
    /// <summary>
    /// Seconds spent in Triggering, Starting and Ending respectively.
    /// </summary>
    static float triggerTime = 0.9f;
    static float startTime = 1.3f;
    static float arriveTime = 1f;
    /// <summary>
    /// Fraction of the current trip completed, from 0 to 1.
    /// </summary>
    private float progress;
    private float dst;
    /// <summary>
    /// Set when a downward trip is aborted, so that Ending sends the elevator back to currentLevel.
    /// </summary>
    private bool returnPrevLevel;

    private void Awake()
    {
        // Runs once per instance, and Load relies on the positions already being in world space.
        for (int i = 0; i < levelPositions.Length; i++)
        {
            levelPositions[i] += (Vector2)transform.position;
        }

        // Only direct children are searched for panels, and each panel found gets a back reference
        // to this elevator.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).TryGetComponent(out ElevatorPanel panel))
            {
                elevatorPanels.Add(panel);
                panel.elevator = this;
            }
        }
    }

    private void OnEnable()
    {
        Saves.AddSaver(this);
    }

    private void OnDisable()
    {
        Saves.RemoveSaver(this);
    }

    private void Update()
    {
        if (isUsing)
        {
            // Spins at 120 degrees per second around x, in the negative direction when heading to
            // a higher level.
            rotator.Rotate(120.0f * Time.deltaTime
                * ((targetLevel > currentLevel ? -1.0f : 1.0f)) * Vector3.right);
        }
        float wAimAlpha = (playerStay && !isUsing) ? 1 : 0;
        float sAimAlpha = playerStay && !isUsing ? 1 : 0;
        // Fades out at 12 alpha per second and in at 6, so hiding takes about 0.08 s and showing
        // about 0.17 s.
        float wMoveDelta = wAimAlpha < 0.5f ? 12 : 6;
        float sMoveDelta = sAimAlpha < 0.5f ? 12 : 6;

        wAlpha = Mathf.MoveTowards(wAlpha, wAimAlpha, wMoveDelta * Time.deltaTime);
        sAlpha = Mathf.MoveTowards(sAlpha, sAimAlpha, sMoveDelta * Time.deltaTime);

        wDisplayRnder.color = new Color(wTargetCol.r, wTargetCol.g, wTargetCol.b, wAlpha);
        sDisplayRnder.color = new Color(sTargetCol.r, sTargetCol.g, sTargetCol.b, sAlpha);
    }

    public void Call(int level = -1, int delta = 0)
    {
        if (isUsing)
        {
            return;
        }
        // level -1 means a relative move; for example, currentLevel 1 with delta 1 targets level
        // 2.
        if (level == -1)
        {
            targetLevel = currentLevel + delta;
        }
        else
        {
            targetLevel = level;
        }
        // An out-of-range target starts no trip.
        if (targetLevel < 0 || targetLevel >= levelPositions.Length)
        {
            return;
        }

        // isUsing blocks further calls until the trip completes.
        isUsing = true;
        audio.Play("panel");
        state = State.Triggering;
        nextUpdateTime = Time.time + triggerTime;
    }

    private void LateUpdate()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        bool TimerArrive() {
            return nextUpdateTime <= Time.time;
        }

        if (state == State.Idle)
        {
            return;
        }

        switch (state)
        {
            case State.Triggering:
                if (TimerArrive())
                {
                    state = State.Starting;
                    audio.Play("start");
                    nextUpdateTime = Time.time + startTime;
                }
                break;
            case State.Starting:
                if (TimerArrive())
                {
                    state = State.Running;
                    Vector2 targetPos = levelPositions[targetLevel];
                    platform.StartMove(targetPos);

                    audio.Play("running");
                    // dst is the vertical length of this trip, used below to turn a fixed speed
                    // into progress per second.
                    dst = Mathf.Abs(targetPos.y - platform.transform.position.y);
                    // nextUpdateTime 0 makes any later timer check pass at once.
                    nextUpdateTime = 0;
                }
                break;
            case State.Running:
                // Trip time is dst divided by Values.elevatorMoveSpeed; for example, 6 units at
                // speed 3 takes 2 seconds whatever the frame rate.
                progress += Time.deltaTime * Values.elevatorMoveSpeed / dst;
                progress = Mathf.Clamp01(progress);
                platform.UpdatePos(progress);

                // Going down with a character under the platform aborts the trip. Once its timer
                // passes, Ending restarts from Starting with the old level as the target, so the
                // platform climbs back. Resetting progress to 0 also keeps the arrival check below
                // from firing this frame.
                if (targetLevel < currentLevel) 
                {
                    if (underCheckCollider.IsTouchingLayers(characterLayer))
                    {
                        progress = 0;
                        returnPrevLevel = true;
                        SetEnding();
                    }
                }


                if (progress >= 1)
                {
                    progress = 0;
                    nextUpdateTime = 0;
                    currentLevel = targetLevel;
                    // Panels whose levelIndex matches the new level get usingTrigger set, and all
                    // other panels have it cleared.
                    foreach (ElevatorPanel panel in elevatorPanels)
                    {
                        if (panel.levelIndex != currentLevel)
                        {
                            panel.usingTrigger = false;
                        }
                        else
                        {
                            panel.usingTrigger = true;
                        }
                    }
                    UpdateTargetColBaseOnLevels();

                    isUsing = false;
                    state = State.Idle;
                    dst = 0;

                    SetEnding();

                    // Zeroing velocity removes the last frame's movement speed from the platform.
                    platform.velocity = Vector2.zero;
                }
                break;

            case State.Ending:
                if (TimerArrive())
                {
                    // Without a pending return, the state stays Ending with a passed timer until
                    // the next Call sets a new state.
                    if (returnPrevLevel)
                    {
                        targetLevel = currentLevel;
                        state = State.Starting;
                        returnPrevLevel = false;
                    }
                    nextUpdateTime = 0;
                }
                break;
        }

        void SetEnding()
        {
            state = State.Ending;
            audio.Stop("running");
            audio.Play("arrive");
            nextUpdateTime = Time.time + arriveTime;
        }
    }

    private void UpdateTargetColBaseOnLevels()
    {
        // The w display gets displayDisableColor on the top level and the s display gets it on
        // level 0; otherwise both are white.
        wTargetCol = currentLevel == levelPositions.Length - 1 ? displayDisableColor : Color.white;
        sTargetCol = currentLevel == 0 ? displayDisableColor : Color.white;
        if (!playerStay)
        {
            wTargetCol.a = sTargetCol.a =  0;
        }
    }

    public void Enter()
    {
        print("Player Enter");
        playerStay = true;
        UpdateTargetColBaseOnLevels();
    }

    public void Exit()
    {
        print("Player Exit");
        playerStay = false;
        UpdateTargetColBaseOnLevels();
    }

    public void Save(ref GameSave gameData, MapSave mapData = null)
    {
        // Stores the current level under this elevator's guid id, overwriting any earlier entry.
        mapData.elevatorDictionary[guid.id] = currentLevel;
    }

    public void Load(GameSave gameData, MapSave mapData = null)
    {
        // With no saved entry, the scene's level is left as it is.
        if (!mapData.elevatorDictionary.ContainsKey(guid.id))
        {
            return;
        }
        int level = mapData.elevatorDictionary[guid.id];
        SetToLevelImmdiately(level);
        UpdateTargetColBaseOnLevels();
    }

    private void SetToLevelImmdiately(int level)
    {
        // Moves the platform straight to the level's world position, with no sound or sequence.
        currentLevel = level;
        platform.transform.position = levelPositions[level];
    }

    public enum State
    {
        Idle,
        Triggering,
        Starting,
        Running,
        Ending
    }
}
