using UnityEngine;

public class AnimStateCloseCombat : StateMachineBehaviour
{
    private PlayerInteractive playerItem;

    override public void OnStateExit(Animator animator,
        AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (playerItem == null)
        {
            playerItem = animator.GetComponentInParent<PlayerInteractive>();
        }
        playerItem.CloseCombatFinish();
    }
}
