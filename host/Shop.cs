using System;
using System.Collections.Generic;
using InfiniteRunner.Game;
using InfiniteRunner.Game.GUI;
using SIS;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The shop: tabs for characters, boards and items; the 3D ring decks and the UI strips in step with them;
    // the SIS buy buttons ("Purchase:<product id>"), restore, the free ski pass video and the power-up grids.
    static partial class MainScene
    {
        // Hidden at load: its tab selector, on first start, opens the 3D deck of its first tab.
        static void Shop(Canvas[] states, ShopBaseItems items)
        {
            CanvasLogic logic = State<CanvasLogic>(states, GUIState.Shop);
            logic.gameObject.SetActive(false);
            logic.gameObject.AddComponent<CanvasGroup>();
            Transform t = logic.transform;
            Transform top = Ui.Obj("TopBar", t).transform;
            Funds(top);
            Ui.Click(top, ClickType.BackFromStore);

            Camera camera = OffCamera("ShopCamera", new Vector3(0f, -100f, 0f));
            ShopMain shop = Manager<ShopMain>();
            shop.CanvasShop = states[(int)GUIState.Shop];
            shop.shopCamera = camera;
            shop.charDeck = Deck<CarouselRingChars>(camera, "CharDeck");
            shop.boardsDeck = Deck<CarouselRingBoards>(camera, "BoardDeck");

            string[] sections = Enum.GetNames(typeof(ShopSelector.ShopSection));
            ShopSelector selector = Ui.Add<ShopSelector>(t, "Tabs");
            var tabs = new ShopButton[3];
            var panels = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                ShopButton tab = Ui.Add<ShopButton>(selector.transform, "Selected:" + sections[i]);
                tab.shSlt = selector;
                tab.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => tab.Selected = true);
                Ui.Text(tab.transform, "Selected", "selected", false);
                Ui.Text(tab.transform, "Deselected");
                tabs[i] = tab;
                panels[i] = Ui.Obj(sections[i], t, i == 0);
            }
            selector.Buttons = tabs;
            selector.Panels = panels;
            selector.Objects3d = new[] { shop.charDeck.gameObject, shop.boardsDeck.gameObject };

            shop.charDeck.uiCarousel = Strip(panels[0].transform, "Characters", Enum.GetNames(typeof(CharName)), "CHARACTER_",
                shop.charDeck, Ui.Button(panels[0].transform, "SelectCurrentCharacter", shop.SelectCurrentCharacter));
            shop.boardsDeck.uiCarousel = Strip(panels[1].transform, "Boards", Enum.GetNames(typeof(BoardName)), "BOARD_",
                shop.boardsDeck, Ui.Button(panels[1].transform, "SelectCurrentBoard", shop.SelectCurrentBoard));
            Ui.Click(panels[1].transform, ClickType.ShowSpeedPopup);
            Items(panels[2].transform, items);
        }

        static T Deck<T>(Camera camera, string name) where T : CarouselRing
        {
            T deck = Ui.Add<T>(null, name, false);
            deck.transform.position = camera.transform.position + new Vector3(0f, -1f, 7f);
            deck.carouselCamera = camera;
            return deck;
        }

        // The UI strip under a deck: one entry per item (only the one in the middle is on screen), its buy
        // button, Next/Prev (moving strip and deck together) and Equip / Equipped.
        static UICarousel Strip(Transform panel, string name, string[] names, string prefix, CarouselBase deck, Button equip)
        {
            UICarousel strip = panel.gameObject.AddComponent<UICarousel>();
            strip.IsCharacters = prefix == "CHARACTER_";
            strip.step = 400f;
            strip.container = Ui.Obj(name, panel);
            var position = (RectTransform)strip.container.transform;
            foreach (string item in names)
            {
                if (item == nameof(CharName.MaxValue)) continue;
                int index = strip.container.transform.childCount;
                Transform entry = Ui.Obj(item, strip.container.transform).transform;
                Screen.ShowIf(entry.gameObject, () => Mathf.RoundToInt(-position.anchoredPosition.x / strip.step) == index);
                Ui.Text(entry, "name", item);
                BuyButton(entry, prefix + item.ToUpperInvariant());
            }
            strip.btnEquip = equip.gameObject;
            strip.btnEquipped = Ui.Text(panel, "Equipped", "EQUIPPED").gameObject;
            Ui.Button(panel, "Next:" + name, strip.Next, deck.Next);
            Ui.Button(panel, "Prev:" + name, strip.Prev, deck.Prev);
            return strip;
        }

        // An SIS shop entry: its description (a board's is its speed), price and buy button; the item
        // fills the labels with the product on offer. (A store pack's price is the store's to show, not the scene's.)
        static IAPItem BuyButton(Transform parent, string productId, bool virtualPrice = true)
        {
            Text description = Ui.Text(parent, productId.StartsWith("BOARD_") ? "speed" : "description");
            Text price = virtualPrice ? Ui.Text(parent, "price") : null;
            IAPItem item = Ui.Add<IAPItem>(parent, "Purchase:" + productId);
            item.productId = productId;
            item.description = description;
            item.price = price;
            item.gameObject.AddComponent<Button>().onClick.AddPersistentListener(item.Purchase);
            return item;
        }

        // Items: the power-up upgrade grids (drawn by the game's ShopBaseItems), ski pass packs, the coin
        // exchange, restore, and the free ski passes for a video.
        static void Items(Transform panel, ShopBaseItems items)
        {
            Transform grids = Ui.Obj("PowerUps", panel).transform;
            var ids = new List<string>();
            // A level cell is shown once filled.
            GameObject cell = Engine.Prefab("Level", go =>
            {
                go.AddComponent<Text>().text = "#";
                Ui.Set(go.AddComponent<ShopStackItem>(), "isFilledObj", go);
                go.SetActive(false);
            });
            foreach (string id in new[] { "BONUS_MAGNET", "BONUS_DOUBLECOIN", "BONUS_MULTIPLIER", "BONUS_INVINCIBILITY" })
            {
                ShopStackGroup group = Ui.Add<ShopStackGroup>(grids, id);
                Ui.Set(group, "thisItem", BuyButton(group.transform, id));
                Ui.Set(group, "horGrid", Ui.Add<HorizontalLayoutGroup>(group.transform, "Levels"));
                Ui.Set(group, "stackItem", cell.GetComponent<ShopStackItem>());
                ids.Add(id);
            }
            Ui.Set(items, "baseItemsId", ids);
            Ui.Set(items, "stackContainer", grids);

            Transform packs = Ui.Obj("Skipasses", panel).transform;
            foreach (string id in new[] { "iap_skipass_small", "iap_skipass_medium", "iap_skipass_large", "iap_skipass_huge", "iap_skipass_double" })
                BuyButton(Ui.Obj(id, packs).transform, id, false);
            BuyButton(Ui.Obj("EXCHANGE_COINS", packs).transform, "EXCHANGE_COINS");
            Ui.Button(panel, "RestoreTransactions", IAPManager.RestoreTransactions);

            RewardedVideo video = Ui.Add<RewardedVideo>(panel, "FreeSkipasses");
            Ui.Button(video.transform, "PlayVideo", video.PlayVideo);
            GameObject countdown = Ui.Obj("countdownObject", video.transform);
            Ui.Set(video, "countdownObject", countdown);
            Ui.Set(video, "countdownText", Ui.Text(countdown.transform, "countdownText"));
            Ui.Fill(video);
        }
    }
}
