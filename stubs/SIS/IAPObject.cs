// Stands in for SIS (Simple IAP System) IAPObject and IAPCurrency: one product of the shop's list
// (src/Resources/sis_products.json) and an amount of one virtual currency.
using System;
using System.Collections.Generic;

namespace SIS
{
    [Serializable]
    public class IAPObject
    {
        public string id;
        public string description;
        // A virtual product's price; for a real-money product the currency it holds and credits when paid.
        public List<IAPCurrency> virtualPrice = new List<IAPCurrency>();

        internal string title;
        internal string realPrice;       // set => sold by the store for real money
        internal bool consumable;        // can be bought again; not kept as purchased
        internal bool owned;             // held from the start
        internal List<string> upgrades = new List<string>();

        internal bool IsRealMoney { get { return !string.IsNullOrEmpty(realPrice); } }
    }

    [Serializable]
    public class IAPCurrency
    {
        public string name;
        public int amount;
    }
}
