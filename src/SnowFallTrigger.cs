/*
 * When a collider on the player layer whose PlayerController reports IsOwner enters, this trigger
 * sets the camera's "Snowfall_Ingame" child emission to the inverse of isStart: off at a start
 * trigger, on otherwise.
 */
using InfiniteRunner.Player;
using UnityEngine;

public class SnowFallTrigger : MonoBehaviour
{
    public bool isStart = false;
    private SnowFall snowFallScript;

    private void Awake()
    {
        snowFallScript = Camera.main.transform.Find("Snowfall_Ingame").GetComponent<SnowFall>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == _Cn.layer_Player)
        {
            PlayerController player = other.GetComponent<PlayerController>();
            if (player != null && player.IsOwner)
                snowFallScript.SetEmission(!isStart);
        }
    }
}
