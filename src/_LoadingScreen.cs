/*
 * Runs the loading scene. A coroutine additively loads the main scene, then a lane scene, and
 * passes the lane scene's root objects to the singleplayer object manager before unloading it. It
 * then does the same with the matching world scene, with coin pooling started in between. Between
 * steps it advances a progress bar and percent label, with end-of-frame waits that let the UI draw
 * and let additive loads, which finish on the next frame, complete. It then starts device
 * authentication, fades the canvas out and unloads its own scene.
 */
using InfiniteRunner.Game;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.InfiniteObjects;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class _LoadingScreen : MonoBehaviour
{
    [Header("RESOURCES")]
    public CanvasGroup canvasAlpha;
    public Text status;
    public Slider progressBar;

    [Header("IMAGES")]
    public Image imageObject;

    [Header("SETTINGS")]
    public float fadingAnimationSpeed;

    private float _progressBarValue;
    /// <summary>
    /// The setter ignores any value that is not above the current one, so the stored value can only
    /// grow.
    /// </summary>
    private float progressBarValue
    {
        get { return _progressBarValue; }
        set
        {
            if (_progressBarValue < value)
            {
                _progressBarValue = value;
            }
        }
    }

    private void Start()
    {
        StartCoroutine(LoadSceneRoutine());
    }

    private IEnumerator LoadSceneRoutine()
    {
        yield return new WaitForEndOfFrame();

        progressBar.value = 0.1f;
        status.text = "10 %";

        yield return new WaitForEndOfFrame();

        SceneManager.LoadScene((int)Level.MainScene , LoadSceneMode.Additive);

        yield return new WaitForEndOfFrame();

        progressBar.value = 0.2f;
        status.text = "20 %";

        yield return new WaitForEndOfFrame();

        // InfiniteObjectGenerator is read only after the main scene load has had a frame to
        // finish. Its contentLevel picks the lane scene, which is loaded by name.
        LevelChoice laneLevel = InfiniteObjectGenerator.instance.contentLevel;
        SceneManager.LoadScene(laneLevel.ToString(), LoadSceneMode.Additive);
        
        yield return new WaitForEndOfFrame();

        progressBar.value = 0.3f;
        status.text = "30 %";

        yield return new WaitForEndOfFrame();

        Scene laneScene = SceneManager.GetSceneByName(laneLevel.ToString());
        InfiniteObjectManager_Singleplayer.instance.InitLanes(laneScene.GetRootGameObjects());
        // The lane scene is unloaded right after its root objects are passed to InitLanes.
        SceneManager.UnloadSceneAsync(laneScene);

        yield return new WaitForEndOfFrame();

        progressBar.value = 0.4f;
        status.text = "40 %";

        yield return new WaitForEndOfFrame();

        CoinPool.instance.StartInit();

        yield return new WaitForEndOfFrame();

        progressBar.value = 0.6f;
        status.text = "60 %";

        yield return new WaitForEndOfFrame();

        // The world scene's build index is the lane level's value plus one. Level must therefore
        // list each lane level directly before its world level; a lane value of 3 gives world
        // index 4. That enum name must also equal the scene name, because GetSceneByName uses it.
        Level worldsLevel = (Level)((int)laneLevel + 1);
        SceneManager.LoadScene((int)worldsLevel, LoadSceneMode.Additive);

        yield return new WaitForEndOfFrame();

        progressBar.value = 0.8f;
        status.text = "80 %";

        yield return new WaitForEndOfFrame();

        Scene worldScene = SceneManager.GetSceneByName(worldsLevel.ToString());
        InfiniteObjectManager_Singleplayer.instance.InitWorlds(worldScene.GetRootGameObjects());
        SceneManager.UnloadSceneAsync(worldScene);

        yield return new WaitForEndOfFrame();

        progressBar.value = 1f;
        status.text = "100%";

        yield return new WaitForEndOfFrame();

        ConnectionManager.instance.AuthenticateDeviceAndSync();

        // Alpha drops by fadingAnimationSpeed per second, so a speed of 2 fades out in about half
        // a second. A speed of zero or less keeps the loop running indefinitely.
        while (this.canvasAlpha.alpha > 0)
        {
            this.canvasAlpha.alpha -= fadingAnimationSpeed * Time.deltaTime;
            yield return null;
        }

        // Unloads only the loader's own scene. The additively loaded main scene stays loaded.
        SceneManager.UnloadSceneAsync(this.gameObject.scene);
    }


}
