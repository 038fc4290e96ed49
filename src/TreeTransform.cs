/*
 * On Awake, gives each object a random Y rotation and a uniform scale between 0.7 and 1.2.
 */
using UnityEngine;

public class TreeTransform : MonoBehaviour
{
    private void Awake()
    {
        transform.Rotate(0f, Random.Range(0f, 360f), 0f);

        float random = Random.Range(.7f, 1.2f);
        transform.localScale = new Vector3(random, random, random);
    }
}
