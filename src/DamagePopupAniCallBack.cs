/*
 * Keeps the animator's IsPlay flag true while this state plays and false once it exits.
 */
using UnityEngine;

public class DamagePopupAniCallBack : StateMachineBehaviour {
	
    
    //재생 시작
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.SetBool("IsPlay", true);
	}
    //재생 종료
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.SetBool("IsPlay",false);
	}
}
