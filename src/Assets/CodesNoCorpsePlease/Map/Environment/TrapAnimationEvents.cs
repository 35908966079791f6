/*
 * Animation-event receiver that opens and closes the damage window of a Trap2 by setting
 * doTrapCheck, and plays its idle sounds through a WorldAudio.
 */
using UnityEngine;

public class TrapAnimationEvents : MonoBehaviour
{
    public Trap2 trap;
    public WorldAudio audio;

    void Attack0Begin()
    {
        trap.doTrapCheck = true;
    }

    void Attack0End()
    {
        trap.doTrapCheck = false;
    }

    void Attack1Begin()
    {
        trap.doTrapCheck = true;
    }

    void Attack2End()
    {
        trap.doTrapCheck = false;
    }

    void Idle0Begin()
    {
        audio.Play("idle0", false);
    }

    void Idle1Begin()
    {
        audio.Play("idle1", false);
    }
}
