/*
 * Revive panel shown when skipasses fall short. On top of the shared setup it states the revive
 * cost, looks up the small skipass product to label and arm the buy button, and listens for
 * purchase success while it is shown. Buying pauses the countdown. A successful skipass purchase
 * refreshes the counts and leaves only the button for using the bought skipasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class CanvasLogicReviveUnavailable : CanvasLogicReviveParent
    {
        [SerializeField]
        private Text skipassesNeededText;

        [SerializeField]
        private Text skipassAmountText;

        [SerializeField]
        private Text reviveCostText;

        [SerializeField]
        private GameObject useBoughtSkipassesButton;

        private SIS.IAPObject iapObj;

        public override void OnEnter()
        {
            base.OnEnter();

            // Paired with the removal in OnLeave, so each visit holds one subscription and
            // purchases made after leaving don't update this panel.
            SIS.IAPManager.purchaseSucceededEvent += HandleIAPReturn;
            useBoughtSkipassesButton.SetActive(false);

            skipassesNeededText.text = string.Format("You need {0} skipasses to revive!", DataManager.instance.GetReviveCost());

            //Skipass Purchase Setup
            SIS.IAPObject iapobject;

            // If the product is not found, iapObj keeps its earlier value, and PurchaseRevive does
            // nothing while that value is null.
            if (SIS.IAPManager.GetInstance().IAPObjects.TryGetValue("iap_skipass_small", out iapobject))
            {
                skipassAmountText.text = string.Format("Buy {0}", iapobject.virtualPrice[0].amount.ToString());
                iapObj = iapobject;
            }
        }

        public override void OnLeave()
        {
            base.OnLeave();

            SIS.IAPManager.purchaseSucceededEvent -= HandleIAPReturn;
        }

        public void PurchaseRevive()
        {
            AudioManager.instance.PlaySoundEffect(SoundEffects.GUIButtonAction);

            if (iapObj != null)
            {
                //Purchases ski passes.
                SIS.IAPManager.PurchaseProduct(iapObj.id);

                //Pauses ProgressBar.
                PauseProgressBar();
            }

        }

        public void HandleIAPReturn(string id)
        {
            // Any product id containing this prefix counts, so every skipass pack leads to the
            // use-bought-skipasses button.
            if (id.Contains("iap_skipass_"))
            {
                totalTicketsText.text = (DataManager.instance.GetTotalCoins(Currencies.skipass) + DataManager.instance.GetLevelCoins(Currencies.skipass, false)).ToString();
                reviveCostText.text = DataManager.instance.GetReviveCost().ToString();

                watchVideoButton.SetActive(false);
                secondOptionButton.SetActive(false);
                continueFromVideoButton.SetActive(false);

                useBoughtSkipassesButton.SetActive(true);
            }
        }
    }
}
