/*
 * When the animator leaves this state, tells the scene's Main that the in-game ad ended.
 */
using UnityEngine;

public class InGameAdCallback : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Main main = GameObject.Find("SceneMain").GetComponent<Main>();
        main.OnInGameAdEnd();
    }
}
