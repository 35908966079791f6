/*
 * On leaving its animator state, looks up the SimpleMonster above the animator on first use,
 * caches it, and calls InjuredFinish on it.
 */
using UnityEngine;

public class MonsterAnimStateInjured : StateMachineBehaviour
{
    private SimpleMonster monster;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (monster == null) { monster = animator.GetComponentInParent<SimpleMonster>(); }
        monster.InjuredFinish();
    }
}
