/*
 * Slowly changes the curved-world bend while the game is active and not paused. Every 10 seconds
 * it picks random X and Y targets, widened by a factor of 1 plus 0.75 times the player's speed
 * multiplier, which gives 1.75 when that multiplier is 1. Each frame it moves the bend toward the
 * targets by a fixed rate. Example: bend 0 and target 1.0 give a step of 0.1 per second, so the
 * target is reached after 10 s, when the next target is picked. Steps stay zero until the first
 * pick, once more than 10 s have passed.
 */
using InfiniteRunner.Game;
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class CurvedShader : MonoBehaviour
{
    public static CurvedShader instance;

    private const float maxX = 1.8f;
    private const float minX = -0.4f;
    private const float maxY = 1.3f;
    private const float minY = -1.3f;
    private const float changeAfterTime = 10f;

    private CurvedWorld_Controller curvedWorldController;

    private GameManager gameManager;

    private float lastChangeTime;

    private float stepBendX = 0f;
    private float stepBendY = 0f;

    private void Awake()
    {
        instance = this;
        curvedWorldController = GetComponent<CurvedWorld_Controller>();
    }

    private void Start()
    {
        gameManager = GameManager.instance;

        // Deactivating the object here means Update never runs when curved world is disabled,
        // though the instance is already set in Awake.
        if (_App.instance.disableCurvedWorld)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (gameManager.gameState == GameState.Active && gameManager.GamePaused == false)
        {
            curvedWorldController._V_CW_Bend_X += stepBendX * Time.deltaTime;
            curvedWorldController._V_CW_Bend_Y += stepBendY * Time.deltaTime;

            if (Time.time - lastChangeTime > changeAfterTime && InfiniteRunner.Player.PlayerController.instance != null)
            {
                float valueX = Random.Range(minX, maxX) * (1f + InfiniteRunner.Player.PlayerController.instance.GetCurrentSpeedMultiplier0to1() * 0.75f);
                float valueY = Random.Range(minY, maxY) * (1f + InfiniteRunner.Player.PlayerController.instance.GetCurrentSpeedMultiplier0to1() * 0.75f);

                stepBendX = (valueX - curvedWorldController._V_CW_Bend_X) * 0.1f;
                stepBendY = (valueY - curvedWorldController._V_CW_Bend_Y) * 0.1f;

                lastChangeTime = Time.time;
            }
        }
    }
}
