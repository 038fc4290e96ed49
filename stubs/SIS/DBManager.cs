// Stands in for SIS (Simple IAP System) DBManager: the player's funds per virtual currency and the
// products bought, kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
    public class DBManager : MonoBehaviour
    {
        public static event Action updatedDataEvent;

        const string fundsKey = "SIS_funds_", purchaseKey = "SIS_purchase_";
        static DBManager instance;

        void Awake()
        {
            if (instance == null) instance = this;
        }

        public static DBManager GetInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("DBManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DBManager>();
            }
            return instance;
        }

        public static int GetFunds(string currency)
        {
            return PlayerPrefs.GetInt(fundsKey + currency, 0);
        }

        public static void SetFunds(string currency, int amount)
        {
            PlayerPrefs.SetInt(fundsKey + currency, amount);
            Changed();
        }

        public static void IncreaseFunds(string currency, int amount)
        {
            SetFunds(currency, GetFunds(currency) + amount);
        }

        public static bool isPurchased(string id)
        {
            IAPObject obj = IAPManager.GetIAPObject(id);
            return PlayerPrefs.GetInt(purchaseKey + id, 0) > 0 || (obj != null && obj.owned);
        }

        public static void SetPurchase(string id, int value)
        {
            PlayerPrefs.SetInt(purchaseKey + id, value);
            Changed();
        }

        // Products held, in list order; upgrade levels only when asked for.
        public static List<string> GetAllPurchased(bool withUpgrades)
        {
            List<string> ids = new List<string>();
            foreach (IAPObject obj in IAPManager.Products.Values)
                if (isPurchased(obj.id) && (withUpgrades || IAPManager.BaseOf(obj.id) == obj.id))
                    ids.Add(obj.id);
            return ids;
        }

        // Writes without announcing: a purchase announces itself through IAPManager's events.
        internal static void AddFunds(string currency, int amount)
        {
            PlayerPrefs.SetInt(fundsKey + currency, GetFunds(currency) + amount);
        }

        internal static void Own(string id)
        {
            PlayerPrefs.SetInt(purchaseKey + id, 1);
        }

        internal static void Changed()
        {
            IAPItem.RefreshAll();
            if (updatedDataEvent != null) updatedDataEvent();
        }
    }
}
