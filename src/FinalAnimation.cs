/*
 * Forwards an animation event to the final screen, which then waits for a key press before the
 * next step.
 */
using UnityEngine;

public class FinalAnimation : MonoBehaviour {
	public void OnAnimationStep() {
		BehaviourSingleton<FinalScreen>.instance.OnAnimationStep();
	}
}
