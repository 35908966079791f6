/*
 * Each frame, Update calls CheckDamage, which executes the player only while doTrapCheck is set
 * and the player, neither dead nor dying, can be hit by hitCollider; it then plays the execute
 * sound and animation and passes killcard to the player.
 */
using Spine.Unity;
using UnityEngine;

public class Trap : Entity
{
    protected static int anpropExecute = Animator.StringToHash("Execute");
    public Sprite killcard;
    public SkeletonMecanim skeletonMecanim;
    public BoxCollider2D hitCollider;
    public bool doTrapCheck = false;

    public virtual KillCardType killCardType { get; set; }

    protected void CheckDamage()
    {
        Player player = Engine.player;
        if (player == null) return;
        if (player.dead || player.isDying)
            return;
        if (!doTrapCheck)
            return;

        if (player.CanBeHitBy(hitCollider))
        {
            audioPlayer.Play("execute", false);
            animator.SetTrigger(anpropExecute);
            player.EnterExecute(killcard);
        }
    }

    protected virtual void Update()
    {
        CheckDamage();
    }
}
