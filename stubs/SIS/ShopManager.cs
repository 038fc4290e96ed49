// Stands in for SIS (Simple IAP System) ShopManager: the shop's message window. A message is printed
// for the player and, when the scene gives it a window and text, shown there.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SIS
{
    public class ShopManager : MonoBehaviour
    {
#pragma warning disable CS0067 // raised by SIS's item selection, which the game's shop does not use
        public static event Action<string> itemSelectedEvent;
        public static event Action<string> itemDeselectedEvent;
#pragma warning restore CS0067

        public GameObject messageWindow;
        public Text messageText;

        static ShopManager instance;

        void Awake()
        {
            instance = this;
        }

        public static ShopManager GetInstance()
        {
            return instance;
        }

        public static void ShowMessage(string text)
        {
            Engine.Print("Shop: " + text);
            if (instance == null) return;
            if (instance.messageText != null) instance.messageText.text = text;
            if (instance.messageWindow != null) instance.messageWindow.SetActive(true);
        }
    }
}
