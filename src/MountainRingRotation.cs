/*
 * Spins this object about its Y axis at yAngleSpeed degrees per second, but only while the game is
 * active and not paused.
 */
using InfiniteRunner.Game;
using UnityEngine;

public class MountainRingRotation : MonoBehaviour
{
    public float yAngleSpeed;
    private Transform thisTransform;
    private GameManager gameManager;

    private void Start()
    {
        thisTransform = transform;
        gameManager = GameManager.instance;
    }

    private void Update()
    {
        if (gameManager.gameState == GameState.Active && gameManager.GamePaused == false)
            thisTransform.Rotate(0f, yAngleSpeed * Time.deltaTime, 0f);
    }
}
