/*
 * When the goal animation state exits, it hides the MissionGoal object, tells SceneMain's Main
 * through SetIsViewGoal, and disables the animator.
 */
using UnityEngine;

public class GoalActionCallback : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameObject GoalEffect = GameObject.Find("MissionGoal");
		GoalEffect.SetActive(false);
		Main mainscript = GameObject.Find("SceneMain").GetComponent<Main>();
		mainscript.SetIsViewGoal ();
		animator.enabled= false;
		
	}
}
