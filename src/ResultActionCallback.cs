/*
 * Tells the result screen that its animator state has exited, then disables the animator.
 */
using UnityEngine;

public class ResultActionCallback : StateMachineBehaviour {

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ResultSceneUIMgr ResultUI = GameObject.Find("Canvas").GetComponent<ResultSceneUIMgr>();
        ResultUI.OnActionStateExit();
        animator.enabled = false;
    }
}
