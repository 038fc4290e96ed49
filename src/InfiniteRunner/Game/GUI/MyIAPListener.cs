/*
 * Reacts to store events for as long as the component is enabled. When a purchase starts it shows
 * a loader. A failure hides the loader and shows the error. A success hides the loader, applies
 * the bought item by matching substrings of its id, then plays a sound and completes an
 * achievement. A success takes effect through the local managers, the calls on GameManager.network
 * and shop messages. Selection events only log, and only when IAPManager.isDebug is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SIS;
using InfiniteRunner.Player;

namespace InfiniteRunner.Game.GUI
{
    public class MyIAPListener : MonoBehaviour
    {
        /// <summary>
        /// Handlers are added to static events here and removed in OnDisable using the same
        /// delegates; without the removal, the events would keep calling this component after it is
        /// disabled or destroyed.
        /// </summary>
        void OnEnable()
        {
            IAPManager.purchaseSucceededEvent += HandleSuccessfulPurchase;
            IAPManager.purchaseFailedEvent += HandleFailedPurchase;
            IAPManager.IAPpurchaseStarted += OnIAPPurchaseStarted;
            ShopManager.itemSelectedEvent += HandleSelectedItem;
            ShopManager.itemDeselectedEvent += HandleDeselectedItem;
        }

        void OnDisable()
        {
            IAPManager.purchaseSucceededEvent -= HandleSuccessfulPurchase;
            IAPManager.purchaseFailedEvent -= HandleFailedPurchase;
            IAPManager.IAPpurchaseStarted -= OnIAPPurchaseStarted;
            ShopManager.itemSelectedEvent -= HandleSelectedItem;
            ShopManager.itemDeselectedEvent -= HandleDeselectedItem;
        }

        /// <summary>
        /// The loader shown here stays up until the success or failure handler calls
        /// PersistentUI.instance.Hide.
        /// </summary>
        void OnIAPPurchaseStarted()
        {
            PersistentUI.instance.ShowInfoLoader(_Cn.loader_text_store, 30);
        }

        public void HandleSuccessfulPurchase(string id)
        {
            if (IAPManager.isDebug)
                Debug.Log("IAPListener reports: HandleSuccessfulPurchase: " + id);

            AchievementManager achiev = AchievementManager.instance;
            DataManager data = DataManager.instance;
            AudioManager audio = AudioManager.instance;
            // Only BONUS_ ids change this sound; every other outcome, including an id that no
            // branch matches, plays the buy button sound at the end.
            SoundEffects sfx = SoundEffects.GUIButtonBuy;

            PersistentUI.instance.Hide();

            // Branches are tried in order with Contains, so an id holding several markers takes
            // the first match.
            if (id.Contains("CHARACTER_"))
            {
                // Plays the buy animation on the deck item currently shown, not on one looked up
                // by id; it is skipped when that item has no Animator in its children.
                Animator itemAnim = ShopMain.instance.charDeck.GetCurrentItem().GetComponentInChildren<Animator>();
                if (itemAnim!=null)
                    itemAnim.SetTrigger("buyChar");
                //After all other tasks
                var charValues = Enum.GetValues(typeof(CharName));
                var purchased = DBManager.GetAllPurchased(false);
                bool allUnlocked = true;
                // Each expected id is CHARACTER_ plus the upper-cased enum name, so a value Blue
                // needs CHARACTER_BLUE among the purchases; MaxValue is never required, and a
                // single missing id keeps allUnlocked false.
                foreach (CharName value in charValues){
                    if (!purchased.Contains("CHARACTER_"+value.ToString().ToUpper()) && !value.Equals(CharName.MaxValue)){
                        allUnlocked = false;
                    }
                }
                if (allUnlocked){
                    achiev.CompleteAchievement(AchievementTitle.EarlyBird);
                }
                GameManager.network.API_Buy_Good(id, 2);//2=RPG
            }
            else if (id.Contains("BOARD_"))
            {
                GameManager.network.API_Buy_Good(id, 2);
            }
            else if (id.Contains("BONUS_"))
            {
                sfx = SoundEffects.PowerUpUpgrade;
                data.UpgradePowerUp(PowerUpManager.KeyToPowerUp(id));
                GameManager.network.API_Buy_Good(id, 1);//Consumable
            }
            else if (id.Contains("iap_skipass_"))
            {
                // An iap_skipass_ id that none of these cases lists changes nothing here but still
                // reaches the sound and achievement below.
                switch (id)
                {
                    case "iap_skipass_small":
                        GameManager.network.API_Update_Currency(true, 2, 150);
                        ShowMessage("150 skipasses were added to your balance!");
                        break;
                    case "iap_skipass_medium":
                        GameManager.network.API_Update_Currency(true, 2, 1000);
                        ShowMessage("1000 skipasses were added to your balance!");
                        break;
                    case "iap_skipass_large":
                        GameManager.network.API_Update_Currency(true, 2, 2500);
                        ShowMessage("2500 skipasses were added to your balance!");
                        break;
                    case "iap_skipass_huge":
                        GameManager.network.API_Update_Currency(true, 2, 6000);
                        ShowMessage("6000 skipasses were added to your balance!");
                        break;
                    case "iap_skipass_double":
                        GameManager.network.API_Buy_Good(id, 2);
                        ShowMessage("Skipass appearance chance doubled!");
                        break;
                }
            }
            else if (id.Contains("EXCHANGE_"))
            {
                switch (id)
                {
                    // Raises the local skipass funds by 30, then sends two currency updates: 50000
                    // with false and currency 1, and 30 with true and currency 2.
                    case "EXCHANGE_COINS":
                        DBManager.IncreaseFunds("skipass", 30);
                        GameManager.network.API_Update_Currency(false, 1, 50000);
                        GameManager.network.API_Update_Currency(true, 2, 30);
                        ShowMessage("30 skipasses were added to your balance!");
                        break;
                }
            }
            else if (id.Contains("restore")) { ShowMessage("Restored transactions!"); }

            // Runs after every branch, so restores and unmatched ids also play the sound and
            // complete IReallyLikeThisGame.
            audio.PlaySoundEffect(sfx);
            achiev.CompleteAchievement(AchievementTitle.IReallyLikeThisGame);
        }

        /// <summary>
        /// The message is dropped when ShopManager.GetInstance() finds no shop.
        /// </summary>
        void ShowMessage(string text)
        {
            if (ShopManager.GetInstance())
                ShopManager.ShowMessage(text);
        }

        void HandleFailedPurchase(string error)
        {
            // The loader is hidden before the shop check, so it goes away even when no shop is
            // present to show the error.
            PersistentUI.instance.Hide();

            if (ShopManager.GetInstance())
                ShopManager.ShowMessage(error);
        }

        void HandleSelectedItem(string id)
        {
            if (IAPManager.isDebug)
                Debug.Log("Selected: " + id);
        }

        void HandleDeselectedItem(string id)
        {
            if (IAPManager.isDebug)
                Debug.Log("Deselected: " + id);
        }
    }
}
