/*
 * Relays animation events from an animator below a SimpleMonster to that monster and its
 * WorldAudio. Attack begin and end events open and close the monster's hit-check window, and
 * footstep events play a random step sound.
 */
using UnityEngine;

public class MonsterAnimEvents : MonoBehaviour
{
    protected SimpleMonster monster;
    protected WorldAudio audio;
    [SerializeField] private int stepAudioCount;

    protected void Awake()
    {
        // Both lookups search upward from this object, so the animator must sit at or below the
        // SimpleMonster and WorldAudio.
        monster = GetComponentInParent<SimpleMonster>();
        audio = GetComponentInParent<WorldAudio>();
    }

    protected void Attack0Begin()
    {
        monster.doAttackCheck = true;
    }

    protected void Attack0End()
    {
        // Closing the window also resets hasAttackedPlayer, ready for the next attack.
        monster.doAttackCheck = monster.hasAttackedPlayer = false;
    }

    protected void Attack1Begin()
    {
        monster.doAttackCheck = true;
    }

    protected void Attack1End()
    {
        monster.doAttackCheck = monster.hasAttackedPlayer = false;
    }

    protected void Attack2Begin()
    {
        monster.doAttackCheck = true;
    }

    protected void Attack2End()
    {
        monster.doAttackCheck = monster.hasAttackedPlayer = false;
    }

    protected void Footsteps()
    {
        audio.PlayRand("step", stepAudioCount);
    }
}
