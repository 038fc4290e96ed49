/*
 * Keeps a Text label counting smoothly to the balance of one currency, refreshing after every
 * successful purchase and every database update. curValue holds the last balance read, and routine
 * holds the running count so a new update can stop it before starting another.
 */
using UnityEngine;
using System.Collections;
using SIS;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class MyUpdateFunds : MonoBehaviour
    {
        public float duration = 2;
        public Text label;
        public string currency;
        int curValue;

        Coroutine routine;

        void OnEnable()
        {
            IAPManager.purchaseSucceededEvent += UpdateValue;
            DBManager.updatedDataEvent += UpdateValue;

            if (!DBManager.GetInstance())
                return;

            int val = DBManager.GetFunds(currency);
            label.text = _Cn.BigNumberFormatted(val);
            curValue = val;
        }

        void OnDisable()
        {
            IAPManager.purchaseSucceededEvent -= UpdateValue;
            DBManager.updatedDataEvent -= UpdateValue;
        }

        /// <summary>
        /// Lets the parameterless data event use the same update path as the purchase event.
        /// </summary>
        void UpdateValue()
        {
            UpdateValue(null);
        }

        void UpdateValue(string s)
        {
            if (routine != null)
                StopCoroutine(routine);
            StartCoroutine(UpdateValueRoutine(s));
        }

        IEnumerator UpdateValueRoutine(string s)
        {
            // The target is kept before counting, so a count stopped by the next update leaves it.
            int from = curValue;
            curValue = DBManager.GetFunds(currency);
            // The balance is read even when the object is inactive, but counting starts only when
            // it is active.
            if (gameObject.activeInHierarchy)
            {
                yield return routine = StartCoroutine(TextCountSmooth.CountTo(label, from, curValue, duration));
            }
        }
    }
}
