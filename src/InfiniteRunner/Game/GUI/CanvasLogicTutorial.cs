/*
 * Shows a swipe or tap hint for the given TutorialType and is reached through the static instance.
 * ShowTutorial(true, ...) sets the hint text, rotates the arrow slider for the four swipe
 * directions and starts the looping AnimateSlider; GoodLuck shows only its own label instead.
 * ShowTutorial(false, ...) hides the object, restores the background and slider, resets the slider
 * and stops the animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class CanvasLogicTutorial : CanvasLogic
    {
        public static CanvasLogicTutorial instance;

        public Image background;
        public Text tutorialLabelText;
        public GameObject goodLuckLabel;
        public Slider slider;
        /// <summary>
        /// Created once in Awake and reused. StartCoroutine therefore continues the same loop, with
        /// its local value, instead of restarting at 0, and StopCoroutine can stop it by this
        /// reference.
        /// </summary>
        IEnumerator animateSliderCoroutine;
        public float animationSpeed = 0.1f;

        public void Awake()
        {
            instance = this;
            animateSliderCoroutine = AnimateSlider();
        }

        /// <summary>
        /// Shows/Hides the Tutorial based on the active Tutorial type.
        /// </summary>
        public void ShowTutorial(bool show, TutorialType tutorial)
        {
            if (show)
            {
                string text = string.Empty;
                // Each direction case overwrites Z with 0, 180, 90 or -90; Attack keeps this
                // object's current Z.
                Vector3 currentRotation = transform.rotation.eulerAngles;

                switch (tutorial)
                {
                    case TutorialType.Jump:
                        text = "Swipe Up";
                        currentRotation.z = 0;
                        break;

                    case TutorialType.Slide:
                        text = "Swipe Down";
                        currentRotation.z = 180;
                        break;

                    case TutorialType.Left:
                        text = "Swipe Left";
                        currentRotation.z = 90;
                        break;

                    case TutorialType.Right:
                        text = "Swipe Right";
                        currentRotation.z = -90;
                        break;

                    case TutorialType.Attack:
                        text = "Tap to attack";
                        break;

                    case TutorialType.GoodLuck:                  
                        //Exception. Shows the "Good luck!" animation.
                        goodLuckLabel.SetActive(true);

                        //Hides background and arrow.
                        background.enabled = false;
                        slider.gameObject.SetActive(false);
                        tutorialLabelText.gameObject.SetActive(false);

                        break;
                }

                // GoodLuck deactivated the slider above, so it is neither rotated nor animated;
                // only the hide branch turns it back on.
                if (slider.gameObject.activeSelf)
                {
                    slider.gameObject.transform.rotation = Quaternion.Euler(currentRotation);
                    StartCoroutine(animateSliderCoroutine);
                }

                //Change Text Label with tutorial text.
                tutorialLabelText.text = text;

                return;
            }

            gameObject.SetActive(false);

            background.enabled = true;
            slider.gameObject.SetActive(true);
            slider.value = 0;
            goodLuckLabel.SetActive(false);

            StopCoroutine(animateSliderCoroutine);

        }

        IEnumerator AnimateSlider()
        {
            float value = 0;

            while (true)
            {
                // With animationSpeed 0.1 the value rises by 0.1 about every 0.033 s and wraps to
                // 0 once it reaches 1.1, so one sweep takes roughly 0.4 s.
                if (value >= 1.1f)
                    value = 0;

                slider.value = value;
                value += animationSpeed;
                yield return new WaitForSeconds(animationSpeed / 3);
            }
        }
    }
}
