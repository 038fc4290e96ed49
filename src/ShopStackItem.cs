/*
 * Marks one shop slot as filled by activating its filled-state object.
 */
using UnityEngine;

public class ShopStackItem : MonoBehaviour
{
    [SerializeField]
    private GameObject isFilledObj;

    public void SetMeFilled()
    {
        isFilledObj.SetActive(true);
    }
}
