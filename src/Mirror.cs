/*
 * On start, moves a UI rectangle right by its own width and turns it 180 degrees about Y, keeping
 * its X and Z angles.
 */
using UnityEngine;

public class Mirror : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        RectTransform rect = (RectTransform)transform;

        float width = rect.rect.width;

        rect.offsetMin += new Vector2(width, 0);
        rect.offsetMax += new Vector2(width, 0);

        Vector3 q = transform.localEulerAngles;
        transform.localRotation = Quaternion.Euler(q.x, 180, q.z);
    }
}
