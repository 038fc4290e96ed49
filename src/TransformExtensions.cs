using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Puts the transform's object and every object below it on the layer, e.g. a shop model on
    /// the 3D GUI layer so only the overlay camera draws it.
    /// </summary>
    public static void ChangeLayersRecursively(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;

        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, layer);
        }
    }
}
