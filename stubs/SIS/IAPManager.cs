// Stands in for SIS (Simple IAP System) IAPManager: the product list (Resources/sis_products.json)
// and purchases. Virtual products are paid from DBManager's funds; real-money ones go to Billing.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SIS
{
    public class IAPManager : MonoBehaviour
    {
        public static bool isDebug;
        public static event Action<string> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action IAPpurchaseStarted;

        public Dictionary<string, IAPObject> IAPObjects { get { return Products; } }

        static IAPManager instance;
        static Dictionary<string, IAPObject> products;

        internal static Dictionary<string, IAPObject> Products
        {
            get { return products ?? (products = Load("sis_products")); }
        }

        void Awake()
        {
            if (instance == null) instance = this;
        }

        public static IAPManager GetInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("IAPManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<IAPManager>();
            }
            return instance;
        }

        public static IAPObject GetIAPObject(string id)
        {
            IAPObject obj;
            return id != null && Products.TryGetValue(id, out obj) ? obj : null;
        }

        // The upgrade levels that follow a base product, in order (a new list).
        public static List<string> GetIAPUpgrades(string id)
        {
            IAPObject obj = GetIAPObject(id);
            return obj == null ? new List<string>() : new List<string>(obj.upgrades);
        }

        // The step of id's upgrade chain on offer now: the first not bought, or the last when all are.
        public static string GetCurrentUpgrade(string id)
        {
            IAPObject baseObj = GetIAPObject(BaseOf(id));
            if (baseObj == null || baseObj.upgrades.Count == 0) return id;
            if (!DBManager.isPurchased(baseObj.id)) return baseObj.id;
            foreach (string up in baseObj.upgrades)
                if (!DBManager.isPurchased(up)) return up;
            return baseObj.upgrades[baseObj.upgrades.Count - 1];
        }

        public static void PurchaseProduct(string id)
        {
            IAPObject obj = GetIAPObject(id);
            if (obj == null) { Fail("Product not found: " + id); return; }
            if (!obj.consumable && DBManager.isPurchased(id)) { Fail(obj.title + " is already purchased."); return; }
            string before = Previous(id);
            if (before != null && !DBManager.isPurchased(before)) { Fail("Please buy the previous upgrade first."); return; }

            if (obj.IsRealMoney)
            {
                if (IAPpurchaseStarted != null) IAPpurchaseStarted();
                Billing.Pay(obj, paid =>
                {
                    if (!paid) { Fail("Purchase failed: the payment of " + obj.realPrice + " was not completed."); return; }
                    foreach (IAPCurrency cur in obj.virtualPrice)
                        DBManager.AddFunds(cur.name, cur.amount);
                    Grant(obj);
                });
                return;
            }

            foreach (IAPCurrency cur in obj.virtualPrice)
                if (DBManager.GetFunds(cur.name) < cur.amount)
                {
                    Fail("Insufficient funds: " + obj.title + " costs " + cur.amount + " " + cur.name + ".");
                    return;
                }
            foreach (IAPCurrency cur in obj.virtualPrice)
                DBManager.AddFunds(cur.name, -cur.amount);
            Grant(obj);
        }

        // Asks the store for the real-money products bought before; ends with the "restore" success.
        public static void RestoreTransactions()
        {
            if (IAPpurchaseStarted != null) IAPpurchaseStarted();
            Billing.Restore(ids =>
            {
                foreach (string id in ids)
                    if (!DBManager.isPurchased(id)) DBManager.Own(id);
                PlayerPrefs.Save();
                DBManager.Changed();
                if (purchaseSucceededEvent != null) purchaseSucceededEvent("restore");
            });
        }

        static void Grant(IAPObject obj)
        {
            if (!obj.consumable) DBManager.Own(obj.id);
            PlayerPrefs.Save();
            IAPItem.RefreshAll();
            if (isDebug) Debug.Log("SIS: purchased " + obj.id);
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(obj.id);
        }

        static void Fail(string message)
        {
            if (isDebug) Debug.Log("SIS: " + message);
            if (purchaseFailedEvent != null) purchaseFailedEvent(message);
        }

        internal static string BaseOf(string id)
        {
            foreach (IAPObject obj in Products.Values)
                if (obj.upgrades.Contains(id)) return obj.id;
            return id;
        }

        static string Previous(string id)
        {
            IAPObject baseObj = GetIAPObject(BaseOf(id));
            int i = baseObj == null ? -1 : baseObj.upgrades.IndexOf(id);
            return i < 0 ? null : i == 0 ? baseObj.id : baseObj.upgrades[i - 1];
        }

        static Dictionary<string, IAPObject> Load(string file)
        {
            Dictionary<string, IAPObject> list = new Dictionary<string, IAPObject>();
            TextAsset asset = Resources.Load<TextAsset>(file);
            if (asset == null) { Debug.LogError("SIS: product list Resources/" + file + " not found"); return list; }
            using (JsonDocument doc = JsonDocument.Parse(asset.text))
                foreach (JsonElement p in doc.RootElement.GetProperty("products").EnumerateArray())
                {
                    IAPObject obj = new IAPObject
                    {
                        id = Text(p, "id"), title = Text(p, "title"), description = Text(p, "description"),
                        realPrice = Text(p, "realPrice"), consumable = Flag(p, "consumable"), owned = Flag(p, "owned")
                    };
                    JsonElement e;
                    if (p.TryGetProperty("virtualPrice", out e))
                        foreach (JsonElement c in e.EnumerateArray())
                            obj.virtualPrice.Add(new IAPCurrency { name = Text(c, "name"), amount = c.GetProperty("amount").GetInt32() });
                    if (p.TryGetProperty("upgrades", out e))
                        foreach (JsonElement u in e.EnumerateArray()) obj.upgrades.Add(u.GetString());
                    list[obj.id] = obj;
                }
            return list;
        }

        static string Text(JsonElement e, string name)
        {
            JsonElement v;
            return e.TryGetProperty(name, out v) ? v.GetString() : null;
        }

        static bool Flag(JsonElement e, string name)
        {
            JsonElement v;
            return e.TryGetProperty(name, out v) && v.GetBoolean();
        }
    }
}
