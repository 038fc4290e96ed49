/*
 * Scrolls this renderer's main texture offset downward in V by speed per second, on the renderer's
 * own material instance, which is destroyed together with the object.
 */
using UnityEngine;

public class SchanzenPfeil : MonoBehaviour
{
    private Material aMaterial;
    private float offset;
    public float speed = 1f;

    private void Awake()
    {
        aMaterial = GetComponent<Renderer>().material;
    }

    private void OnDestroy()
    {
        Destroy(aMaterial);
    }

    private void Update()
    {
        offset -= speed * Time.deltaTime;
        aMaterial.SetTextureOffset("_MainTex", new Vector2(0, offset));
    }
}
