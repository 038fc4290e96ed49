/*
 * Buys a character with virtual currency and records the purchase locally on success.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using InfiniteRunner.Game;
using UnityEngine;

namespace InfiniteRunner.Game
{
    public class GameSparksClient : MonoBehaviour
    {
        public static GameSparksClient instance;
        // Use this for initialization
        public void Awake()
        {
            instance = this;
        }

        public void BuyCharacter(CharName character)
        {

            // A CharName value named Fox gives the short code "CHARACTER_FOX". The same string is
            // used as the local SIS purchase key, which matches the virtual-good keys
            // OnAccountDetails restores.
            string shortcode = "CHARACTER_" + character.ToString().ToUpper();
            new BuyVirtualGoodsRequest()
                .SetCurrencyType(2)
                .SetQuantity(1)
                    .SetShortCode(shortcode)

                    .Send((response) =>
                    {
                if (response.HasErrors)
                {
                            // Running out of funds is only a warning; any other error is logged as
                            // an error, and nothing is recorded locally in either case.
                            if (response.Errors.JSON.Contains("INSUFFICIENT_FUNDS"))
                            {
                                Debug.LogWarning("GAMESPARKS: " + response.Errors.JSON);
                            }
                            else
                            {
                                Debug.LogError("GAMESPARKS: " + response.Errors.JSON);
                            }

                        }
                else
                {
                    print(response.BoughtItems);
                    SIS.DBManager.SetPurchase(shortcode, 1);
                }
            });


        }


    }
}
