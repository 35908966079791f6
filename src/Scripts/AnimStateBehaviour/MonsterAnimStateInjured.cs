using UnityEngine;

public class MonsterAnimStateInjured : StateMachineBehaviour
{
    private SimpleMonster monsterBase;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (monsterBase == null) { monsterBase = animator.GetComponentInParent<SimpleMonster>(); }
        monsterBase.InjuredFinish();
    }
}
