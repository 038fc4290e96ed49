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
    /// Scales the animator so that animations keep the 50-per-second pace. With a target framerate
    /// of 25 the speed is 2, and with 100 it is 0.5.
    /// </summary>
    protected void SetAnimatorSpeed(Animator animator) {
        animator.speed = 50f / (float)Application.targetFrameRate;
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
        while(true) {
            // Waits one target frame between logic steps. With a target of 50 fps that is 0.02 s
            // per call.
            yield return new WaitForSeconds(1f/(float)Application.targetFrameRate);       
            IndependentUpdateLogic();   
        }
    }
    /// <summary> override this one instead of Update </summary>
	protected virtual void IndependentUpdateLogic() {
        
	}
}
}
