/*
 * Shows a row of slot icons for one IAP item, with bought slots filled, and redraws with one more
 * filled when a purchase of that item succeeds. DrawGrid records count and fillIndex, which the
 * purchase handler reuses. The purchase subscription lasts only while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using SIS;

public class ShopStackGroup : MonoBehaviour
{
    [SerializeField]
    private IAPItem thisItem;
    [SerializeField]
    private HorizontalLayoutGroup horGrid;
    [SerializeField]
    private ShopStackItem stackItem;

    private int count;
    private int fillIndex;
    private string itemIdMemo;    

    const int itemWidth = 60;

    void OnEnable()
    {
        IAPManager.purchaseSucceededEvent += HandleSuccessfulPurchase;
    }

    void OnDisable()
    {
        IAPManager.purchaseSucceededEvent -= HandleSuccessfulPurchase;
    }

    public string WhatIsMyId()
    {
        return thisItem.productId;
    }

    public void DrawGrid(int _count, int _fillIndex, bool isPurchased = false)
    {
        int groupWidth = 0;

        count = _count;
        fillIndex = _fillIndex;

        horGrid.gameObject.SetActive(true);

        ShopStackItem[] _items = new ShopStackItem[count];

        for (int i=0; i<_items.Length; i++)
        {
            _items[i] = Instantiate(stackItem, horGrid.transform);
            // Each slot adds 60 to the width, so 5 slots make the row 300 wide.
            groupWidth += itemWidth;
        }

        if (isPurchased) {
            for (int i = 0; i < _items.Length; i++)
            {
                _items[i].SetMeFilled();
            }
        } else {
            for (int i = 0; i < _items.Length; i++) {
                // Fills the first fillIndex slots, so fillIndex 2 fills slots 0 and 1.
                if (fillIndex > i) {
                    _items[i].SetMeFilled();
                }
            }
        }

        RectTransform rt = horGrid.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(groupWidth, rt.sizeDelta.y);

        // This stays null until DrawGrid first runs, so earlier purchase events match nothing.
        itemIdMemo = WhatIsMyId();
    }

    void RedrawGridAfterPurchase()
    {
        ClearGrid();
        // The redraw passes no isPurchased, so filling follows fillIndex alone.
        ++fillIndex;
        DrawGrid(count, fillIndex);
    }

    public void ClearGrid()
    {
        foreach (Transform child in horGrid.transform) {
            // Destroy takes effect at the end of the frame, so the old slots still sit under the
            // grid while DrawGrid adds the new ones.
            Destroy(child.gameObject);
        }

        horGrid.gameObject.SetActive(false);
    }

    public void HandleSuccessfulPurchase(string id)
    {
        if(id == itemIdMemo) {
            RedrawGridAfterPurchase();
        }
    }
}
