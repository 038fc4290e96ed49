/*
 * Feeds a time-of-day clock into global shader values. Awake sets the clock to a random point of
 * the day. While active, a coroutine writes a Gaussian-shaped intensity and the fog color to
 * global shader properties every updateShadersTime seconds. Deactivate stops the coroutine and
 * writes the neutral values power 0 and white.
 */
using AC.TimeOfDaySystemFree;
using System.Collections;
using UnityEngine;

namespace InfiniteRunner.World
{
    using Game;

    public class AmbientManager : MonoBehaviour
    {
        public static AmbientManager instance;

        [SpaceAttribute]
        [Header("Max Intensity:")]
        [SerializeField] private float intensityAmplitude;
        [SerializeField] TimeOfDayManager TOD = null;


        [SpaceAttribute]
        [SerializeField]
        int updateShadersTime = 0;

        private static readonly int ambientColor = Shader.PropertyToID("_LMColor");
        private static readonly int ambientPower = Shader.PropertyToID("_LMPower");

        /// <summary>
        /// b is the timeline value where the curve peaks and c sets its width.
        /// </summary>
        private const float b = 12f, c = 4f;

        Coroutine updateCoroutine;

        void Awake()
        {
            instance = this;

            TOD.timeline = Random.Range(0, TOD.k_DayDuration);
        }

        void Start()
        {
            Activate();
        }

        public void Activate()
        {
            updateCoroutine = StartCoroutine(UpdateShaderValues());
        }

        public void Deactivate()
        {
            if (updateCoroutine != null)
            {
                StopCoroutine(updateCoroutine);
                updateCoroutine = null;
            }

            Shader.SetGlobalFloat(ambientPower, 0);
            Shader.SetGlobalColor(ambientColor, new UnityEngine.Color(1, 1, 1));
        }

        // Amplitude variations with Gaussian function
        float GetIntensity()
        {
            float amplitude = -intensityAmplitude;
            float gaussian = -1f * ((TOD.timeline - b) * (TOD.timeline - b)) / (4.0f * c * c);
            float gauss = Mathf.Exp(gaussian);
            // The result is A times (exp(-(t-12)²/64) - 1). At t = 12 it is 0; at t = 20 it is
            // exp(-1) - 1, or about -0.63A. It nears -A far from the peak.
            return (intensityAmplitude * gauss) + amplitude;
        }

        IEnumerator UpdateShaderValues()
        {
            while (true)
            {
                Shader.SetGlobalFloat(ambientPower, GetIntensity());
                Shader.SetGlobalColor(ambientColor, TOD.FogColor);

                // The field is an int, so the interval is a whole number of seconds.
                yield return new WaitForSeconds(updateShadersTime);
            }
        }
    }
}
