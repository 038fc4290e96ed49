/*
 * Handles the multiplayer finish line. Only the owning player crossing it notifies GameManager,
 * and the skipass objects can be switched off by index.
 */
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    [SerializeField]
    private GameObject[] skipasses;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == _Cn.layer_Player)
        {
            PlayerController pc = other.GetComponent<PlayerController>();

            if (pc.IsOwner)
                GameManager.instance.MultiplayerFinishLineCrossed();
        }
    }

    public void DeactivateSkipass(int index)
    {
        // An index past the end is ignored.
        if(index < skipasses.Length)
            skipasses[index].SetActive(false);
    }
}
