/*
 * Shows camera-following fog particles for a given time. Activate switches the object on, or stops
 * the timer already running, then sets emission to 20 and starts DisplayFog. DisplayFog waits for
 * the duration, stops emission, waits six seconds, then switches the object off. Pausing stops the
 * coroutine and calls CalcuateNewDuration on the shared timing data; resuming starts DisplayFog
 * again and the particles play on.
 */
using InfiniteRunner.Game;
using System.Collections;
using UnityEngine;

public class WeatherFog : MonoBehaviour
{
    private ParticleSystem ps;
    private ParticleSystem.EmissionModule psEmission;
    private ParticleSystem.MinMaxCurve psEmissionCurve;

    private Vector3 worldPos = new Vector3(0f, 0f, 8f);

    private Coroutine activeFog;
    private CoroutineData activeFogData;

    private GameManager gameManager;

    private void Start()
    {
        activeFogData = new CoroutineData();

        ps = GetComponent<ParticleSystem>();

        psEmission = ps.emission;

        psEmissionCurve = new ParticleSystem.MinMaxCurve();
        psEmissionCurve.mode = ParticleSystemCurveMode.Constant;

        // Deactivated right after setup, so Update runs only while fog is shown; Activate switches
        // it back on.
        gameObject.SetActive(false);

        _App.instance.OnMainMenuLoaded += OnMainMenuLoadedFirstTime;
    }

    /// <summary>
    /// Reads the game manager only after the first main-menu load, then unsubscribes itself so this
    /// runs once.
    /// </summary>
    void OnMainMenuLoadedFirstTime()
    {
        gameManager = GameManager.instance;
        gameManager.OnPauseGame += GamePaused;

        _App.instance.OnMainMenuLoaded -= OnMainMenuLoadedFirstTime;
    }

    void Update()
    {
        // Kept 1 unit above the camera at fixed world X and Z, always without rotation.
        worldPos.y = Camera.main.transform.position.y + 1f;
        transform.position = worldPos;

        if (transform.rotation != Quaternion.identity)
            transform.rotation = Quaternion.identity;
    }

    public void Activate(float duration)
    {
        // A null handle means no fog is running, so the object is switched on; otherwise the
        // current timer is stopped and restarted with the new duration.
        if (activeFog == null)
            gameObject.SetActive(true);
        else
            StopCoroutine(activeFog);

        ps.loop = true;

        psEmissionCurve.constant = 20f;
        psEmission.rate = psEmissionCurve;

        activeFogData.duration = duration;
        activeFog = StartCoroutine(DisplayFog());
    }

    private IEnumerator DisplayFog()
    {
        // The start time is recorded on every run, including the restart after a pause.
        activeFogData.startTime = Time.time;
        yield return new WaitForSeconds(activeFogData.duration);

        ps.loop = false;

        psEmissionCurve.constant = 0f;
        psEmission.rate = psEmissionCurve;

        yield return new WaitForSeconds(6f); // wait for all fog particles are gone
        // The handle is cleared before deactivating, so the next Activate knows to switch the
        // object on.
        activeFog = null;

        gameObject.SetActive(false);
    }

    private IEnumerator FadeOutFog()
    {
        psEmission.enabled = false;
        yield return new WaitForSeconds(6f);
    }

    private void GamePaused(bool paused)
    {
        // Does nothing when no fog coroutine is running.
        if (activeFog != null)
        {
            if (paused == true)
            {
                StopCoroutine(activeFog);
                // Runs after the coroutine is stopped, on the same data that the restarted
                // DisplayFog reads its duration from.
                activeFogData.CalcuateNewDuration();

                ps.Pause();
            }
            else
            {
                activeFog = StartCoroutine(DisplayFog());

                ps.Play();
            }
        }
    }
}
