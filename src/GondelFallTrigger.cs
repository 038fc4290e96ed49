/*
 * Starts the assigned particle system whenever its public method is called.
 */
using UnityEngine;

public class GondelFallTrigger : MonoBehaviour
{
    public ParticleSystem ps;

    public void PlayPs()
    {
        ps.Play();
    }
}
