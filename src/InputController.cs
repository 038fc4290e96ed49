/*
 * Turns keyboard buttons or touch swipes into player actions each frame: lane changes, jump and
 * slide on the PlayerController. During the countdown it only reports whether a key or a single
 * touch is held. Otherwise it acts while the game is active or a tutorial type is set. Touches are
 * tracked per finger id in three parallel arrays, and a swipe fires once a finger moves more than
 * 30 pixels mostly along one axis. SetPlayerController must be called before Update reaches the
 * countdown or gameplay branches.
 */
using UnityEngine;
using InfiniteRunner.Player;
using InfiniteRunner.Game;

public class InputController : MonoBehaviour 
{
    public static InputController instance;

    private PlayerController playerController;
	private GameManager gameManager;

    /// <summary>
    /// touchCurrent, touchStart and acceptInput are parallel arrays, each indexed by finger id 0 to
    /// 4.
    /// </summary>
    private Vector2[] touchCurrent = new Vector2[5];
    private Vector2[] touchStart = new Vector2[5];
    private bool[] acceptInput = new bool[5];

    private const float SWIPE_THRESHOLD = 30f;
    private const bool detectSwipeOnlyAfterRelease = false;

    public void Awake()
    {
        instance = this;
    }

	public void Start()
	{
		gameManager = GameManager.instance;
	}

    public void SetPlayerController()
    {
        if (playerController == null)
        {
            playerController = PlayerController.instance;
        }
    }

    public void Update()
    {
		// The countdown is told true or false on every frame, and the early return means no
		// gameplay input is read during it.
		if (gameManager.gameState == GameState.Countdown)
		{			
			bool anyButtonPressed = false;

			if (_Cn.IsMobile ()) {
				// Exactly one touch counts as pressed; two fingers at once report false.
				if (Input.touchCount == 1)
					anyButtonPressed = true;
			} else {
				if (Input.anyKey)
					anyButtonPressed = true;
			}
		
			if (anyButtonPressed) {
				playerController.UpdateCountdownLogic (true);
			} else {
				playerController.UpdateCountdownLogic (false);
			}

			return;
		}

		// Input goes on when the state is Active, or in any state while a tutorial type is set.
		if (gameManager.gameState != GameState.Active && gameManager.TutorialType == TutorialType.None)	
			return;
        if (_Cn.IsMobile())
        {
            // Slots are indexed by finger id; the arrays hold five, so further fingers are ignored.
            foreach (Touch t in Input.touches)
            {
                int i = t.fingerId;
                if (i >= acceptInput.Length)
                    continue;

                if (t.phase == TouchPhase.Began)
                {
                    // touchStart keeps the start point of the touch, and touchCurrent follows its
                    // current position.
                    acceptInput[i] = true;
                    touchStart[i] = t.position;
                    touchCurrent[i] = t.position;
                }
                else if (acceptInput[i])
                {
                    touchCurrent[i] = t.position;
                    // Moved, stationary and ended phases all land here, so a swipe that completes
                    // on release still fires.
                    CheckSwipe(i);
                }
            }
        }
        else
        {

            // Button names refer to the Input Manager. In a single frame, left wins over right and
            // jump wins over slide.
            if (Input.GetButtonDown("LeftSlot"))
                playerController.ChangeSlots(false);
            else if (Input.GetButtonDown("RightSlot"))
                playerController.ChangeSlots(true);

            if (Input.GetButtonDown("Jump"))
                playerController.Jump(playerController.transform.position.y);
            else if (Input.GetButtonDown("Slide"))
                playerController.Slide();    
        }

    }

    private void CheckSwipe(int index)
    {
        // Example: with start (100,100) and current (110,140), the vertical move of 40 exceeds
        // both 30 and the horizontal move of 10, so it is an upward swipe and the player jumps.
        // Moves of 40 and 40 pass neither test, and the touch keeps waiting.
        if (VerticalMove(index) > SWIPE_THRESHOLD && VerticalMove(index) > HorizontalValMove(index))
        {
            // Clearing acceptInput limits each touch to one swipe; only a new Began phase re-arms
            // the slot.
            acceptInput[index] = false;
            if (touchCurrent[index].y - touchStart[index].y > 0)
            {
                OnSwipeUp();
            }
            else if (touchCurrent[index].y - touchStart[index].y < 0)
            {
                OnSwipeDown();
            }
            touchStart[index] = touchCurrent[index];
        }
        else if (HorizontalValMove(index) > SWIPE_THRESHOLD && HorizontalValMove(index) > VerticalMove(index))
        {
            acceptInput[index] = false;
            if (touchCurrent[index].x - touchStart[index].x > 0)
            {
                OnSwipeRight();
            }
            else if (touchCurrent[index].x - touchStart[index].x < 0)
            {
                OnSwipeLeft();
            }
            touchStart[index] = touchCurrent[index];
        }
    }

    private float VerticalMove(int index)
    {
        return Mathf.Abs(touchCurrent[index].y - touchStart[index].y);
    }

    private float HorizontalValMove(int index)
    {
        return Mathf.Abs(touchCurrent[index].x - touchStart[index].x);
    }

    private void OnSwipeUp()
    {
        playerController.Jump(playerController.transform.position.y);
    }

    private void OnSwipeDown()
    {
        playerController.Slide();
    }

    private void OnSwipeLeft()
    {
        playerController.ChangeSlots(false);
    }

    private void OnSwipeRight()
    {
        playerController.ChangeSlots(true);
    }
}
