// Stands in for SIS (Simple IAP System) IAPItem: a shop entry's buy button for one product, and the
// entry's description and price labels. An entry of an upgrade chain always offers the chain's current
// step, shown or not.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SIS
{
    public class IAPItem : MonoBehaviour
    {
        // Set by the scene; read, the product on offer now.
        public string productId
        {
            get { return string.IsNullOrEmpty(id) ? id : IAPManager.GetCurrentUpgrade(id); }
            set { id = value; }
        }

        // The entry's labels (set by the scene), showing the product on offer.
        public Text description, price;

        string id;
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
            IAPObject product = IAPManager.GetIAPObject(productId);
            if (product == null) return;
            if (description != null) description.text = product.description;
            if (price != null) price.text = string.Join(", ", product.virtualPrice.ConvertAll(c => c.amount + " " + c.name));
        }

        internal static void RefreshAll()
        {
            foreach (IAPItem item in shown.ToArray())
                if (item != null) item.Refresh();
        }
    }
}
