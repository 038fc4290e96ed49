/*
 * Drives a snowfall particle system that follows the camera height and changes its intensity every
 * five seconds. Start caches the emission, velocity and force modules and builds curves for reuse.
 * It then starts a coroutine that picks an intensity from 0 to 1 near the previous ones and maps
 * it to emission rate, burst counts, sideways velocity and force. SetEmission overrides this with
 * fixed values or turns emission off, and the emissionActive flag it sets stops the coroutine from
 * changing anything. The game's pause event pauses and resumes the particles.
 */
using InfiniteRunner.Game;
using System.Collections;
using UnityEngine;

public class SnowFall : MonoBehaviour
{
    [HideInInspector]
    public bool emissionActive = true;

    /// <summary>
    /// The last two chosen intensities; their difference decides which way the next random range
    /// leans.
    /// </summary>
    private float twoAgoPerc = 0f;
    private float oneAgoPerc = 0f;

    private ParticleSystem ps;
    private ParticleSystem.EmissionModule psEmission;
    private ParticleSystem.MinMaxCurve psEmissionCurve;
    private ParticleSystem.Burst[] psEmissionBursts;

    private ParticleSystem.VelocityOverLifetimeModule psVelocityOverLife;
    private ParticleSystem.MinMaxCurve psVelocityOverLifeCurveX;
    private ParticleSystem.MinMaxCurve psVelocityOverLifeCurveZ;

    private ParticleSystem.ForceOverLifetimeModule psForceOverLife;
    private ParticleSystem.MinMaxCurve psForceOverLifeCurveX;
    private ParticleSystem.MinMaxCurve psForceOverLifeCurveY;
    private ParticleSystem.MinMaxCurve psForceOverLifeCurveZ;

    /// <summary>
    /// Fixed world X and Z; only Y is updated each frame.
    /// </summary>
    private Vector3 worldPos = new Vector3(0f, 0f, 11f);

    private GameManager gameManager;

    private void Start()
    {
        gameManager = GameManager.instance;
        gameManager.OnPauseGame += GamePaused;

        ps = GetComponent<ParticleSystem>();

        psEmission = ps.emission;

        psEmissionCurve = new ParticleSystem.MinMaxCurve();
        psEmissionCurve.mode = ParticleSystemCurveMode.Constant;

        // Bursts at 0.3 s and 0.6 s start with 40 and 80 particles as both min and max; later code
        // rewrites these counts.
        psEmissionBursts = new ParticleSystem.Burst[] { new ParticleSystem.Burst(.3f, 40), new ParticleSystem.Burst(.6f, 80) };

        psVelocityOverLife = ps.velocityOverLifetime;

        psVelocityOverLifeCurveX = new ParticleSystem.MinMaxCurve();
        psVelocityOverLifeCurveX.mode = ParticleSystemCurveMode.TwoConstants;

        psVelocityOverLifeCurveZ = new ParticleSystem.MinMaxCurve();
        psVelocityOverLifeCurveZ.mode = ParticleSystemCurveMode.TwoConstants;

        psForceOverLife = ps.forceOverLifetime;

        psForceOverLifeCurveX = new ParticleSystem.MinMaxCurve();
        psForceOverLifeCurveX.mode = ParticleSystemCurveMode.TwoConstants;

        psForceOverLifeCurveY = new ParticleSystem.MinMaxCurve();
        psForceOverLifeCurveY.mode = ParticleSystemCurveMode.TwoConstants;

        psForceOverLifeCurveZ = new ParticleSystem.MinMaxCurve();
        psForceOverLifeCurveZ.mode = ParticleSystemCurveMode.TwoConstants;

        StartCoroutine(ChangeSnowfallIntensitiy());
    }

    void Update()
    {
        // Keeps the emitter 3 units above the camera at fixed world X and Z, with no rotation.
        worldPos.y = Camera.main.transform.position.y + 3f;
        transform.position = worldPos;

        if (transform.rotation != Quaternion.identity)
            transform.rotation = Quaternion.identity;
    }

    private IEnumerator ChangeSnowfallIntensitiy()
    {
        while (true)
        {
            if (emissionActive)
            {
                // If the intensity fell last time, the range runs 0.4 below and 0.2 above the last
                // value; otherwise 0.2 below and 0.4 above. Examples: 0.6 then 0.5 gives [0.1,
                // 0.7], and 0.3 then 0.5 gives [0.3, 0.9]. At exactly 0 the minimum stays 0, at
                // exactly 1 the maximum stays 1, and the first pick uses [0, 0.4].
                float oldAgoMin = oneAgoPerc == 0f ? 0f : oneAgoPerc - ((twoAgoPerc - oneAgoPerc) > 0f ? .4f : .2f);
                float oldAgoMax = oneAgoPerc == 1f ? 1f : oneAgoPerc + ((twoAgoPerc - oneAgoPerc) > 0f ? .2f : .4f);

                // Draws below 0 or above 1 are clamped, so exact 0 or 1 can come up, which the
                // checks above handle.
                float perc = Mathf.Clamp01(UnityEngine.Random.Range(oldAgoMin, oldAgoMax));

                twoAgoPerc = oneAgoPerc;
                oneAgoPerc = perc;

                // The rate runs from 100 to 500 per second as perc goes from 0 to 1; for example,
                // 0.5 gives 300.
                psEmissionCurve.constant = 100f + 400f * perc;
                psEmission.rate = psEmissionCurve;

                // Only the burst minimums change here, rounded by Convert.ToInt16: 30 and 60 at
                // perc 0.5. The maximums keep their last values.
                psEmissionBursts[0].minCount = System.Convert.ToInt16(20f + 20f * perc);
                psEmissionBursts[1].minCount = System.Convert.ToInt16(40f + 40f * perc);
                psEmission.SetBursts(psEmissionBursts);

                // Sideways velocity spreads from ±2 at perc 0 to ±5 at perc 1, on both X and Z.
                psVelocityOverLifeCurveX.constantMin = -2f - 3f * perc;
                psVelocityOverLifeCurveX.constantMax = 2f + 3f * perc;
                psVelocityOverLife.x = psVelocityOverLifeCurveX;

                psVelocityOverLifeCurveZ.constantMin = -2f - 3f * perc;
                psVelocityOverLifeCurveZ.constantMax = 2f + 3f * perc;
                psVelocityOverLife.z = psVelocityOverLifeCurveZ;

                // X and Z force spread from 0 to ±5. Y force ranges from −4..−1 at perc 0 to
                // −10..−1 at perc 1, so it is always negative.
                psForceOverLifeCurveX.constantMin = 0f - 5f * perc;
                psForceOverLifeCurveX.constantMax = 5f * perc;
                psForceOverLife.x = psForceOverLifeCurveX;

                psForceOverLifeCurveY.constantMin = -4f - 6f * perc;
                psForceOverLifeCurveY.constantMax = -1f;
                psForceOverLife.y = psForceOverLifeCurveY;

                psForceOverLifeCurveZ.constantMin = 0f - 5f * perc;
                psForceOverLifeCurveZ.constantMax = 5f * perc;
                psForceOverLife.z = psForceOverLifeCurveZ;
            }

            // Keeps waiting for the life of the object even while emissionActive is false.
            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// true sets a rate of 300 and bursts of 30–40 and 60–80. false zeroes the rate and every burst
    /// count. Both set emissionActive, so after false the coroutine leaves the zeros in place, and
    /// after true its next tick replaces these values.
    /// </summary>
    public void SetEmission(bool enabled)
    {
        if (enabled == true)
        {
            emissionActive = true;
            psEmissionCurve.constant = 300f;
            psEmission.rate = psEmissionCurve;
            psEmissionBursts[0].minCount = System.Convert.ToInt16(30f);
            psEmissionBursts[1].minCount = System.Convert.ToInt16(60f);
            psEmissionBursts[0].maxCount = System.Convert.ToInt16(40);
            psEmissionBursts[1].maxCount = System.Convert.ToInt16(80);
            psEmission.SetBursts(psEmissionBursts);
        }
        else
        {
            emissionActive = false;
            psEmissionCurve.constant = 0f;
            psEmission.rate = psEmissionCurve;
            psEmissionBursts[0].minCount = System.Convert.ToInt16(0);
            psEmissionBursts[1].minCount = System.Convert.ToInt16(0);
            psEmissionBursts[0].maxCount = System.Convert.ToInt16(0);
            psEmissionBursts[1].maxCount = System.Convert.ToInt16(0);
            psEmission.SetBursts(psEmissionBursts);
        }
    }

    /// <summary>
    /// Subscribed in Start through the game manager's pause event.
    /// </summary>
    private void GamePaused(bool paused)
    {
        if (paused == true)
        {
            ps.Pause();
        }
        else
        {
            ps.Play();
        }
    }
}
