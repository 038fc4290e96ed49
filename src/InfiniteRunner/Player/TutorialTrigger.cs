/*
 * Trigger volume that shows a tutorial prompt when the player enters it and hides it on exit,
 * through GameManager.ShowTutorial run as a coroutine on the GameManager. The entry prompt is
 * skipped when the player is already doing the move it teaches. The GoodLuck trigger also marks
 * the tutorial as done in player prefs and clears showTutorial.
 */
using UnityEngine;

namespace InfiniteRunner.Player
{
    using Game;

    [RequireComponent(typeof(BoxCollider))]
    public class TutorialTrigger : MonoBehaviour
    {
        public TutorialType tutorialType;

        GameManager gameManager;

        public void OnTriggerEnter(Collider other)
        {
            // Fetched on each entry; exit fetches it itself if no entry has set it yet.
            gameManager = GameManager.instance;
            if (other.gameObject.layer == _Cn.layer_Player)
            {
                // An object on the player layer without a PlayerController is ignored.
                PlayerController player = other.GetComponent<PlayerController>();
                if (player == null)
                {
                    return;
                }

                // Each move case returns before the prompt when the player is already doing that
                // move; GoodLuck always goes on to show its prompt.
                switch (tutorialType)
                {
                    case TutorialType.Jump:
                        // If already jumping, we dont need tutorial
                        if (player.InAir())
                        {
                            return;
                        }
                        break;
                    case TutorialType.Slide:
                        // If already sliding, we dont need tutorial
                        if (player.IsSliding)
                        {
                            return;
                        }
                        break;
                    case TutorialType.Left:
                        // If already moving left or on the left
                        if (player.IsMovingHorizontally(SlotPosition.Left) || player.CurrentSlotPosition == SlotPosition.Left)
                        {
                            return;
                        }
                        break;
                    case TutorialType.Right:
                        // If already moving right or on the right
                        if (player.IsMovingHorizontally(SlotPosition.Right) || player.CurrentSlotPosition == SlotPosition.Right)
                        {
                            return;
                        }
                        break;
                    case TutorialType.GoodLuck:
                        // Stores the done flag in player prefs as well as clearing the in-memory
                        // showTutorial flag.
                        PlayerPrefsX.SetBool("prefs_TutorialDone", true);
                        gameManager.showTutorial = false;
                        break;
                    default:
                        break;
                }

                gameManager.StartCoroutine(gameManager.ShowTutorial(tutorialType, true));
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (gameManager == null)
            {
                gameManager = GameManager.instance;
            }

            // A GoodLuck prompt is never hidden on exit; every other type is hidden on exit
            // whether or not entry showed it.
            if (other.gameObject.layer == _Cn.layer_Player && tutorialType != TutorialType.GoodLuck)
            {
                gameManager.StartCoroutine(gameManager.ShowTutorial(tutorialType, false));
            }
        }
    }

}
