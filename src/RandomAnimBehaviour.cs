/*
 * On entering the sub-state machine, sets an integer animator parameter to a random index into
 * stateIdArray.
 */
using UnityEngine;
using System;

public class RandomAnimBehaviour : StateMachineBehaviour
{
    public int[] stateIdArray;
    public string m_parameterName = "randomIndex";

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (this.stateIdArray.Length > 0)
        {
            // The integer Range excludes its maximum, so a length of 3 gives 0, 1 or 2.
            animator.SetInteger(m_parameterName, UnityEngine.Random.Range(0, this.stateIdArray.Length));
        }
    }
}
