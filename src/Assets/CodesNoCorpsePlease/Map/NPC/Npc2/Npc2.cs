/*
 * Fires the animator's Change trigger once; while usingTrigger stays set, later interactions do
 * nothing.
 */
using UnityEngine;

public class Npc2 : DialogTalker
{
    [SerializeField] private Animator animator;

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if (usingTrigger)
            return;
        usingTrigger = true;
        animator.SetTrigger("Change");
    }
}
