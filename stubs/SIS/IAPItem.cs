// Stands in for SIS (Simple IAP System) IAPItem: a shop entry's buy button for one product. An entry
// of an upgrade chain always offers the chain's current step.
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
    public class IAPItem : MonoBehaviour
    {
        public string productId;

        static readonly List<IAPItem> shown = new List<IAPItem>();

        void OnEnable()
        {
            shown.Add(this);
            Refresh();
        }

        void OnDisable()
        {
            shown.Remove(this);
        }

        // The buy button's onClick.
        public void Purchase()
        {
            IAPManager.PurchaseProduct(productId);
        }

        void Refresh()
        {
            if (!string.IsNullOrEmpty(productId)) productId = IAPManager.GetCurrentUpgrade(productId);
        }

        internal static void RefreshAll()
        {
            foreach (IAPItem item in shown.ToArray())
                if (item != null) item.Refresh();
        }
    }
}
