using System.Collections;
using UnityEngine;

namespace InfiniteRunner {
/// <summary>
/// Whenever a class inherits from this class IndependentUpdate, its update function will be called exactly 50 times 
/// per second, and regardless of the device's framerate. Also, this class provides a convenient method (SetAnimatorSpeed)
/// to make sure that the animators also run at the the same speed.
/// 
/// The motivation was to make the top down mode work in every resolution and framerate.
/// Previously it worked based on the framerate, so when you turned the resolution down a bit, you had smoother animations
/// but you needed a lot more time to run the same distance. Now, if you cap the framerate to 50 the whole game should run exactly
/// the same as with a high fps.
/// 
/// </summary>
public class IndependentUpdate : MonoBehaviour {
    /// <summary>
    /// Shared across all subclasses so only one counter object is ever created, by whichever
    /// instance starts first.
    /// </summary>
    private static GameObject updateCounterHelper = null;
    public static int frameCounter{get;private set;}

    /// <summary>
    /// The logic keeps 50 steps per second of game time, the time animators run on, so they keep
    /// its pace at their normal speed whatever the framerate.
    /// </summary>
    protected void SetAnimatorSpeed(Animator animator) {
        animator.speed = 1f;
    }

	// Use this for initialization
	void Start () {
        if(updateCounterHelper == null) {
            updateCounterHelper = new GameObject("frameCounter");
            updateCounterHelper.AddComponent<IndependentUpdateCounter>();
        }
        // Each subclass instance runs its own loop, which is started once from Start.
        StartCoroutine(IndipendentUpdateCall());
    }

    IEnumerator IndipendentUpdateCall() {
        float nextStep = Time.time;
        while(true) {
            // One logic step per 0.02 s of game time, several in a longer frame and none in a
            // shorter one, so the logic runs 50 times per second at any framerate.
            yield return null;
            for(; nextStep <= Time.time; nextStep += 0.02f)
                IndependentUpdateLogic();   
        }
    }
    /// <summary> override this one instead of Update </summary>
	protected virtual void IndependentUpdateLogic() {
        
	}
}
}
