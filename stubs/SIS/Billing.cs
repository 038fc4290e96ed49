// Stands in for the app store's billing behind SIS (Google Play): no payment is ever made, so every
// real-money purchase comes back unpaid. Only a test's own call may set PayForTests to make it pay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
    public static class Billing
    {
        public static bool PayForTests;

        // Non-consumables the store was paid for in this session: what a restore gives back.
        static readonly List<string> paid = new List<string>();

        internal static void Pay(IAPObject product, Action<bool> answer)
        {
            Engine.Post(() =>
            {
                bool ok = PayForTests;
                if (ok && !product.consumable && !paid.Contains(product.id)) paid.Add(product.id);
                answer(ok);
            });
        }

        internal static void Restore(Action<List<string>> answer)
        {
            Engine.Post(() => answer(new List<string>(paid)));
        }
    }
}
