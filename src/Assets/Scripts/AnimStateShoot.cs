using UnityEngine;

public class AnimStateShoot : StateMachineBehaviour
{
    private PlayerInteractive playerItem;

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (playerItem == null)
        {
            playerItem = animator.GetComponentInParent<PlayerInteractive>();
        }

        playerItem.ShootFinish();
    }
}
