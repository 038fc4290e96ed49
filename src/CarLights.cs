/*
 * Makes a car's lights blink while the player is within 50 m and in the same lane, and can play a
 * 3D sound when blinking begins. Start gives every listed renderer one shared copy of the first
 * renderer's material, so tint changes affect only this car. Update acts only in the active game
 * state. While idle it checks range on every other frame. While blinking it pulses the tint each
 * frame until the player leaves range, then resets the tint to white.
 */
using InfiniteRunner.Game;
using InfiniteRunner.InfiniteObjects;
using InfiniteRunner.Player;
using System.Collections.Generic;
using UnityEngine;

public class CarLights : MonoBehaviour
{
    [SerializeField] private List<MeshRenderer> thisCarLightRenderers;
    private Material thisCarLightMaterial;

    private const float distSqr = 2500; // 50*50 meter

    private PlayerController playerController;
    private GameManager gameManager;
    private Sound3D sound3D;

    public bool playSound3D = false;

    private bool isBlinking;
    private bool skipFrame;

    private void Start()
    {
        playerController = PlayerController.instance;
        gameManager = GameManager.instance;

        if(playSound3D)
            sound3D = GetComponent<Sound3D>();

        // With an empty renderer list the material stays null, so OnEnable and Update return at
        // once.
        if (thisCarLightRenderers.Count > 0)
            thisCarLightMaterial = Instantiate(thisCarLightRenderers[0].material);

        foreach (MeshRenderer meshRenderer in thisCarLightRenderers)
            meshRenderer.material = thisCarLightMaterial;
    }

    private void OnEnable()
    {
        if (thisCarLightMaterial == null) return;
        // Resets the tint on each enable after Start, so a car that was disabled mid-blink shows
        // white again.
        thisCarLightMaterial.SetColor("_TintColor", Color.white);
    }

    private void Update()
    {
        if (thisCarLightMaterial == null) return;

        if (playerController == null)
        {
            playerController = PlayerController.instance;
            return;
        }

        if (gameManager.gameState != GameState.Active) return;

        if (isBlinking)
        {
            // PingPong(t*6, 1) rises from 0 to 1 and back every third of a second, which fades the
            // tint between black and white.
            thisCarLightMaterial.SetColor("_TintColor", Color.Lerp(Color.black, Color.white, Mathf.PingPong(Time.time * 6f, 1f)));

            if (!CheckInRangeAndSameLane())
            {
                isBlinking = false;
                thisCarLightMaterial.SetColor("_TintColor", Color.white);
            }
        }
        else
        {
            // Alternates skipFrame, so the range check runs only on every second idle frame.
            if (!skipFrame)
            {
                skipFrame = true;

                if (CheckInRangeAndSameLane())
                {
                    isBlinking = true;

                    // The sound starts only on the switch into blinking, and not while it is
                    // already playing.
                    if (playSound3D && sound3D != null && !sound3D.IsPlaying())
                        sound3D.PlaySound();
                }
            }
            else skipFrame = false;
        }
    }

    private bool CheckInRangeAndSameLane()
    {
        if ((transform.position - playerController.transform.position).sqrMagnitude < distSqr)
        {
            // Same lane means the X positions differ by less than 0.1. Example: car at x 1.5 and
            // player at x 1.55, 40 m apart in Z, gives about 1600 < 2500 and 0.05 < 0.1, so the
            // check is true.
            if (Mathf.Abs(transform.position.x - playerController.transform.position.x) < 0.1f)
                return true;
        }

        return false;
    }
}
