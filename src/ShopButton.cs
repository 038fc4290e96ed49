/*
 * Switches a shop tab between its child groups named "Selected" and "Deselected". When the tab
 * becomes selected, it reports to its ShopSelector.
 */
using UnityEngine;

public class ShopButton : MonoBehaviour
{
    public ShopSelector shSlt;
    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            // Skipping unchanged values stops the loop back from Select, which sets only the other
            // buttons to false.
            if (value == selected)
                return;
            selected = value;
            Transform selectedGroup = transform.Find("Selected");
            Transform deselectedGroup = transform.Find("Deselected");
            if (!selectedGroup || !deselectedGroup)
            {
                Debug.LogError("GUI button does not have proper children groups (Selected and Deslected)");
                return;
            }
            selectedGroup.gameObject.SetActive(value);
            deselectedGroup.gameObject.SetActive(!value);
            // Only selection notifies the selector; deselection just swaps the visuals.
            if (selected)
                shSlt.Select(this);
        }
    }
    private bool selected = false;

}
