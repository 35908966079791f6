/*
 * Moves a door up and down between a closed local position of zero and a raised one at openHeight,
 * and persists whether it is open per guid. It can be driven in two ways. TriggerBySwitch sets the
 * Triggering state, which Update advances each frame: after 0.5 s it flips opening and eases
 * door.localPosition. DoTrigger instead runs SubToggleDoor, which moves door.position in world
 * space and spins both rotators. In both paths a closing door turns back to open while
 * underCheckCollider touches characterLayers, and onStart and onFinish are raised around each
 * movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteAlways]
[SelectionBase]
public class AutoDoor : MonoBehaviour, IDataSaver
{
    /// <summary>
    /// Key under which the opening flag is stored in the map save's autoDoorDictionary.
    /// </summary>
    [SerializeField] GUID guid;
    [SerializeField] WorldAudio audio;

    /// <summary>
    /// True when the door is open or heading open; it is the only state Save writes and Load
    /// restores.
    /// </summary>
    [HideInInspector] public bool opening;
    public ValuableSO cardTypeSO;
    public Transform door;
    public Transform smallRotator;
    public Transform bigRotator;
    public Transform triggersHolder;
    [SerializeField] BoxCollider2D underCheckCollider;
    public LayerMask characterLayers;

    public enum Doing
    {
        Closing, Opening, Triggering, None
    }

    [Range(1, 10)] public float openHeight = 2f;
    private Doing doing = Doing.None;

    private float nextTriggerTime;

    public event Action onStart;
    public event Action onFinish;

    /// <summary>
    /// start, end, t and dst are shared between TriggerBySwitch and UpdateState; SubToggleDoor uses
    /// its own locals of the same names.
    /// </summary>
    private Vector3 start, end;
    private float t, dst;
    /// <summary>
    /// The Triggering branch only waits out the delay, then picks a direction, plays its sound and
    /// returns, so movement starts on the next frame.
    /// </summary>
    private void UpdateState()
    {
        if (doing == Doing.None)
            return;


        if (doing == Doing.Triggering)
        {
            if (nextTriggerTime <= Time.time)
            {
                if (opening)
                {
                    doing = Doing.Closing;
                    audio.Play("close");
                }
                else
                {
                    doing = Doing.Opening;
                    audio.Play("open");
                }
                opening = !opening;

                nextTriggerTime = 0;
            }

            return;
        }

        // Because t advances by deltaTime/dst, a move takes dst seconds, eased by t*t: opening 2
        // units from closed takes 2 s.
        t += Time.deltaTime / dst;
        t = Mathf.Clamp01(t);
        door.localPosition = Vector3.Lerp(start, end, t * t);

        // Reversal keeps the speed of one unit per second: from y 0.5 with openHeight 2, dst is
        // 1.5, so the door reopens over 1.5 s.
        if (doing == Doing.Closing && underCheckCollider.IsTouchingLayers(characterLayers))
        {
            doing = Doing.Opening;
            opening = true;
            end = Vector3.up * openHeight;
            start = door.localPosition;
            dst = Mathf.Abs(start.y - end.y);
            t = 0;
        }

        // Exact comparison works because Clamp01 returns exactly 1 once t passes it.
        if (t == 1f)
        {
            t = 0;

            switch (doing)
            {
                case Doing.Triggering:
                    doing = opening ? Doing.Closing : Doing.Opening;
                    break;
                case Doing.Opening:
                    doing = Doing.None;
                    onFinish?.Invoke();
                    break;
                case Doing.Closing:
                    doing = Doing.None;
                    onFinish?.Invoke();
                    break;
            }
        }
    }

    private void Update()
    {
        UpdateState();
    }

    /// <summary>
    /// Only arms the move; start and end are chosen from the current opening value before
    /// UpdateState flips it.
    /// </summary>
    public void TriggerBySwitch()
    {
        onStart?.Invoke();

        doing = Doing.Triggering;

        if (opening)
        {
            start = door.localPosition;
            end = Vector3.zero;
        }
        else
        {
            start = door.localPosition;
            end = Vector3.up * openHeight;
        }

        dst = Mathf.Abs(start.y - end.y);

        audio.Play("card");

        // Gives the card sound half a second before the door moves.
        nextTriggerTime = Time.time + 0.5f;
    }

    public void DoTrigger()
    {
        StartCoroutine(SubToggleDoor());
    }

    private void OnEnable()
    {
        // Registration lasts only while enabled, so disabled doors are neither saved nor loaded
        // through this list.
        Saves.dataSavers.Add(this);
    }

    private void OnDisable()
    {
        Saves.dataSavers.Remove(this);
    }

    /// <summary>
    /// Snaps the door in the editor to match the inspector's opening value.
    /// </summary>
    private void OnValidate()
    {
        if (opening)
        {
            door.transform.localPosition = Vector3.up * openHeight;
        }
        else
        {
            door.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// mapData must be supplied; it is dereferenced despite the null default.
    /// </summary>
    public void Save(ref GameSave gameData, MapSave mapData = null)
    {
        mapData.autoDoorDictionary[guid.id] = opening;
    }

    public void Load(GameSave gameData, MapSave mapData = null)
    {
        // With no entry for this guid, the door keeps its scene state.
        if (!mapData.autoDoorDictionary.ContainsKey(guid.id)) return;

        if (mapData.autoDoorDictionary[guid.id])
        {
            door.transform.localPosition = Vector3.up * openHeight;
            opening = true;
        }
        else
        {
            door.transform.localPosition = Vector3.zero;
            opening = false;
        }
    }

    private IEnumerator SubToggleDoor()
    {
        onStart?.Invoke();

        audio.Play("card");
        yield return new WaitForSeconds(0.5f);

        // Works in world space and offsets from the current position rather than snapping to fixed
        // targets.
        var start = door.position;
        var end = opening ? start - Vector3.up * openHeight : start + Vector3.up * openHeight;
        var t = 0f;

        if (opening)
        {
            audio.Play("close");
        }
        else
        {
            audio.Play("open");
        }
        opening = !opening;

        while (t < 1f)
        {
            bigRotator.Rotate(0, 0, opening ? 90f * Time.deltaTime : -90f * Time.deltaTime);
            smallRotator.Rotate(0, 0, opening ? 90f * Time.deltaTime : -90f * Time.deltaTime);
            // Duration is openHeight seconds, and the rotators turn 90° per second meanwhile, one
            // way when opening and the other way when closing.
            t += Time.deltaTime / openHeight;
            t = Mathf.Clamp01(t);
            door.position = Vector3.Lerp(start, end, t * t);

            // On reversal end becomes the original start, the open position, so the door returns
            // to where it began.
            if (!this.opening && this.underCheckCollider.IsTouchingLayers(this.characterLayers))
            {
                this.opening = true;
                end = start;
                start = door.position;
                t = 0;
            }

            yield return null;
        }

        onFinish?.Invoke();
    }
}
