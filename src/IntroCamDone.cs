/*
 * Disables the Animator when this state exits, so it stops evaluating.
 */
using UnityEngine;

public class IntroCamDone : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.enabled = false;
    }
}
