/*
 * Exercises the shop screen through the same text commands: entering and leaving behind a short
 * curtain, browsing the character, board and item decks, buying with coins and ski passes,
 * equipping, and upgrading power-ups. EnterShop is the shared entry step; with coin taps it first
 * goes through the development debug panel, so those tests start the session with "--development".
 * Results are checked on the screen text, on SIS prefs, on the player's virtualGoods and
 * currencies, and on ShopMain fields read by reflection. Tests with a second session on the same
 * Save check what persists after quit.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

// The shop, opened from the main menu: browsing, buying with the game's currencies through SIS,
// upgrading power-ups, equipping, and exchanging coins for ski passes.
public class ShopTests : GameTest
{
    // Coins from the debug panel of a development build (20,000 a tap), then into the shop; each exchange there turns 50,000 coins
    // into 30 ski passes (the first purchase also completes "I Really Like This Game": 10 more).
    static void EnterShop(GameSession game, int coinTaps = 0, int exchanges = 0)
    {
        // Coins come from AddCoins in Settings, 20,000 per tap, so only development sessions can
        // pass coinTaps above zero.
        if (coinTaps > 0)
        {
            game.Do("tap ShowMenu");
            game.Do("tap OpenSettings");
            for (int i = 0; i < coinTaps; i++) game.Do("tap AddCoins");
            game.Do("tap GoBackSettings");
            game.Do("tap ShowMenu");
        }
        game.Do("tap Shop");
        // A quarter second covers the curtain before the shop screen replaces the main menu.
        game.Do("wait 0.25");
        if (exchanges == 0) return;
        // Exchanges are bought on the ITEMS tab, and the shop message is closed once after the
        // last one, so callers land on ITEMS with no message open.
        game.Do("tap Selected:ITEMS");
        for (int i = 0; i < exchanges; i++) game.Do("tap Purchase:EXCHANGE_COINS");
        game.Do("tap CloseMessage");
    }

    /// <summary>
    /// Builds the member path instance, the given fields, gameObject, activeSelf on ShopMain and
    /// reads whether that object is active.
    /// </summary>
    static bool Active(GameSession game, params string[] path)
    {
        return (bool)Menu.Get(game, "ShopMain", new[] { "instance" }.Concat(path).Concat(new[] { "gameObject", "activeSelf" }).ToArray());
    }

    /// <summary>
    /// The player's owned-goods map keyed by product id; an id never bought reads as null.
    /// </summary>
    static JsonNode Goods(GameSession game)
    {
        return Menu.Player(game)["virtualGoods"];
    }

    [Fact]
    public void ShopOpensAndClosesBehindTheCurtain()
    {
        using (var game = new GameSession(Save))
        {
            game.Do("tap Shop");
            Assert.StartsWith("== MainMenu ==", game.Do("screen"));
            // Right after the tap the main menu is still shown and the overlay alpha is above 0.5,
            // i.e. the curtain is covering the switch.
            Assert.True((float)Menu.Get(game, "PersistentUI", "instance", "overlay", "color", "a") > 0.5f);
            game.Do("wait 0.25");
            string shop = game.Do("screen");
            Assert.StartsWith("== Shop ==", shop);
            Assert.DoesNotContain("MainMenu", shop);
            Assert.True(Active(game, "shopCamera"));
            Assert.True(Active(game, "charDeck"));

            // Leaving is delayed the same way: the shop screen stays until the wait, then the shop
            // camera and character deck are turned off.
            game.Do("tap BackFromStore");
            Assert.StartsWith("== Shop ==", game.Do("screen"));
            game.Do("wait 0.25");
            Assert.StartsWith("== MainMenu ==", game.Do("screen"));
            Assert.False(Active(game, "shopCamera"));
            Assert.False(Active(game, "charDeck"));
        }
    }

    // The strip under the 3D deck and the deck move together: by a drag on the deck (one item a drag) or
    // by Next and Prev (wrapping).
    [Fact]
    public void ShopBrowsesTabsByDragAndNextAndPrev()
    {
        using (var game = new GameSession(Save))
        {
            EnterShop(game);
            string shop = game.Do("screen");
            // A fresh save opens on the AVATAR tab, standing on the first character, which is
            // already equipped.
            Assert.Contains("Tabs: [Selected:AVATAR \"selected\"] | [Selected:BOARDS] | [Selected:ITEMS]", shop);
            Assert.Contains("  Joey: name \"Joey\" | description \"Rider Joey\"", shop);
            Assert.Contains("  AVATAR: Equipped \"EQUIPPED\" | [Next:Characters] | [Prev:Characters]", shop);

            game.Do("swipe left");
            Assert.Contains("  Anuk: name \"Anuk\" | description \"Rider Anuk\" | price \"50 skipass\"", game.Do("screen"));
            // One left swipe moves the deck by one item, to index 1.
            Assert.Equal(1, Menu.Get(game, "ShopMain", "instance", "charDeck", "index"));
            game.Do("swipe right");
            Assert.Contains("  Joey: name \"Joey\"", game.Do("screen"));
            // Prev from index 0 wraps to the last character at index 7; Next from there wraps back
            // to index 0.
            game.Do("tap Prev:Characters");
            Assert.Contains("  Yeti: name \"Yeti\" | description \"Rider Yeti\" | price \"1000 skipass\"", game.Do("screen"));
            Assert.Equal(7, Menu.Get(game, "ShopMain", "instance", "charDeck", "index"));
            game.Do("tap Next:Characters");
            Assert.Contains("  Joey: name \"Joey\"", game.Do("screen"));

            // Switching tabs replaces the strip contents, so the characters no longer appear.
            game.Do("tap Selected:BOARDS");
            shop = game.Do("screen");
            Assert.Contains("Tabs: [Selected:AVATAR] | [Selected:BOARDS \"selected\"] | [Selected:ITEMS]", shop);
            Assert.Contains("  Heaven: name \"Heaven\" | speed \"1\"", shop);
            Assert.Contains("  BOARDS: Equipped \"EQUIPPED\"", shop);
            Assert.DoesNotContain("Joey", shop);
            game.Do("tap Next:Boards");
            Assert.Contains("  Hell: name \"Hell\" | speed \"1\" | price \"25 skipass\"", game.Do("screen"));

            game.Do("tap Selected:ITEMS");
            shop = game.Do("screen");
            // Items show their Purchase button in the strip line; the magnet starts at level 1 for
            // 1000 coins.
            Assert.Contains("  BONUS_MAGNET: description \"Coin Magnet level 1\" | price \"1000 coins\" | [Purchase:BONUS_MAGNET]", shop);
            Assert.Contains("  EXCHANGE_COINS: description \"30 skipasses for 50000 coins\" | price \"50000 coins\"", shop);
            Assert.DoesNotContain("Hell", shop);
        }
    }

    [Fact]
    public void ExchangeTurnsCoinsIntoSkipasses()
    {
        using (var game = new GameSession(Save, "--development"))
        {
            // Three taps give 60,000 coins; one exchange costs 50,000, leaving 10,000 shown as
            // "10.0 K", and gives 30 passes plus the 10 of the achievement it completes: 40.
            EnterShop(game, coinTaps: 3);
            game.Do("tap Selected:ITEMS");
            Assert.Contains("Shop: 30 skipasses were added to your balance!", game.Do("tap Purchase:EXCHANGE_COINS"));
            game.Do("wait 2");
            string shop = game.Do("screen");
            Assert.Contains("TopBar: Coins \"10.0 K\" | Skipasses \"40\"", shop);
            Assert.Contains("ShopMessage: messageText \"30 skipasses were added to your balance!\" | [CloseMessage]", shop);
            Assert.Contains("Toast: textNotification \"I Really Like This Game completed!\" | textNotificationReward \"+10\"", shop);
            Assert.Equal(new[] { 10000, 40 }, Menu.Player(game)["currencies"].AsArray().Take(2).Select(c => (int)c));
            game.Do("tap CloseMessage");
            Assert.DoesNotContain("ShopMessage", game.Do("screen"));
        }
    }

    [Fact]
    public void PurchasesAreRefusedWithoutEnoughFunds()
    {
        using (var game = new GameSession(Save, "--development"))
        {
            // Two taps give 40,000 coins, below the 50,000 exchange price, and with 0 passes
            // Anuk's 50 cannot be paid either.
            EnterShop(game, coinTaps: 2);
            game.Do("tap Selected:ITEMS");
            Assert.Contains("Shop: Insufficient funds: Exchange Coins costs 50000 coins.", game.Do("tap Purchase:EXCHANGE_COINS"));
            game.Do("tap Selected:AVATAR");
            game.Do("tap Next:Characters");
            Assert.Contains("Shop: Insufficient funds: Anuk costs 50 skipass.", game.Do("tap Purchase:CHARACTER_ANUK"));
            Assert.Contains("ShopMessage: messageText \"Insufficient funds: Anuk costs 50 skipass.\"", game.Do("screen"));
            // Refused purchases change neither balance nor ownership.
            Assert.Equal(40000, game.Pref("SIS_funds_coins"));
            Assert.Equal(0, game.Pref("SIS_funds_skipass"));
            Assert.Null(game.Pref("SIS_purchase_CHARACTER_ANUK"));
            Assert.Null(Goods(game)["CHARACTER_ANUK"]);
        }
    }

    // Equipping the character shows it as equipped, keeps it and walks back to the main menu after 2 s.
    [Fact]
    public void BoughtCharacterIsEquipped()
    {
        using (var game = new GameSession(Save, "--development"))
        {
            // Five taps give 100,000 coins; two exchanges turn them into 60 passes plus the 10
            // achievement reward, 70 in all; Anuk at 50 leaves 20.
            EnterShop(game, coinTaps: 5, exchanges: 2);
            game.Do("tap Selected:AVATAR");
            game.Do("tap Next:Characters");
            game.Do("tap Purchase:CHARACTER_ANUK");
            Assert.Contains("  AVATAR: [SelectCurrentCharacter] | [Next:Characters] | [Prev:Characters]", game.Do("screen"));
            Assert.Equal(20, game.Pref("SIS_funds_skipass"));
            Assert.Equal(1, game.Pref("SIS_purchase_CHARACTER_ANUK"));
            Assert.Equal(1, (int)Goods(game)["CHARACTER_ANUK"]);
            Assert.Equal(20, (int)Menu.Player(game)["currencies"][1]);

            game.Do("tap SelectCurrentCharacter");
            // The trailing newline checks that nothing else follows on the AVATAR line once the
            // shown character is equipped.
            Assert.Contains("  AVATAR: Equipped \"EQUIPPED\"\n", game.Do("screen").Replace("\r", ""));
            // The kept active character is 1, Anuk's index in the deck.
            Assert.Equal(1, game.Pref("prefs_ActiveChar"));
            // Two seconds after equipping the shop returns to the main menu by itself.
            game.Do("wait 2");
            Assert.StartsWith("== MainMenu ==", game.Do("screen"));
            Assert.False(Active(game, "shopCamera"));
            game.Do("tap Shop");
            game.Do("wait 0.25");
            string shop = game.Do("screen");
            Assert.Contains("  Anuk: name \"Anuk\"", shop);
            Assert.Contains("  AVATAR: Equipped \"EQUIPPED\"", shop);
        }
    }

    [Fact]
    public void EquippedBoardSetsTheStartMultiplier()
    {
        using (var game = new GameSession(Save, "--development"))
        {
            // Same funds as the character test, 70 passes; two Nexts from Heaven reach Flash, the
            // board at index 2 costing 50.
            EnterShop(game, coinTaps: 5, exchanges: 2);
            game.Do("tap Selected:BOARDS");
            game.Do("tap Next:Boards");
            game.Do("tap Next:Boards");
            Assert.Contains("  Flash: name \"Flash\" | speed \"2\" | price \"50 skipass\"", game.Do("screen"));
            game.Do("tap ShowSpeedPopup");
            Assert.Contains("infoPanelText \"The board speed controls how fast you start in the game.\"", game.Do("screen"));
            game.Do("tap Ok");
            game.Do("tap Purchase:BOARD_FLASH");
            Assert.Equal(1, (int)Goods(game)["BOARD_FLASH"]);
            game.Do("tap SelectCurrentBoard");
            Assert.Contains("  BOARDS: Equipped \"EQUIPPED\"", game.Do("screen"));
            Assert.Equal(2, game.Pref("prefs_ActiveBoard"));
            // With Flash (speed 2) equipped, the start distance is 1000 and the score multiplier
            // 2.
            Assert.Equal(1000, Menu.Get(game, "InfiniteRunner.Game.DataManager", "instance", "StartingDist"));
            Assert.Equal(2, Menu.Get(game, "InfiniteRunner.Game.DataManager", "instance", "scoreMultGame"));
            game.Do("quit");
        }
        // Reopened after a restart, the boards strip stands on the equipped board, in step with its deck, which
        // swipes on the characters tab do not turn; Equip equips the board shown.
        using (var game = new GameSession(Save))
        {
            // The shop is entered, left and entered again; the half-second wait lets the exit
            // curtain finish before the second entry.
            EnterShop(game);
            game.Do("tap BackFromStore");
            game.Do("wait 0.5");
            EnterShop(game);
            // These swipes turn the character deck only; the boards deck must still stand on Flash
            // when its tab opens.
            game.Do("swipe left");
            game.Do("swipe left");
            game.Do("tap Selected:BOARDS");
            string shop = game.Do("screen");
            Assert.Contains("  Flash: name \"Flash\"", shop);
            Assert.Contains("  BOARDS: Equipped \"EQUIPPED\"", shop);
            game.Do("tap Next:Boards");
            Assert.Contains("  Freestyle: name \"Freestyle\"", game.Do("screen"));
            // Next from Flash at index 2 gives Freestyle at index 3.
            Assert.Equal(3, Menu.Get(game, "ShopMain", "instance", "boardsDeck", "index"));
            game.Do("tap Prev:Boards");
            // Three Prevs from index 3 return to Heaven at index 0, and Equip then keeps board 0.
            game.Do("tap Prev:Boards");
            game.Do("tap Prev:Boards");
            Assert.Contains("  Heaven: name \"Heaven\"", game.Do("screen"));
            game.Do("tap SelectCurrentBoard");
            Assert.Equal(0, game.Pref("prefs_ActiveBoard"));
        }
    }

    // Equip is offered only for an owned item that is not equipped; the handler itself refuses the rest.
    [Fact]
    public void OnlyOwnedItemsCanBeEquipped()
    {
        using (var game = new GameSession(Save))
        {
            EnterShop(game);
            Assert.DoesNotContain("SelectCurrentCharacter", game.Do("screen"));
            game.Do("tap Next:Characters");
            Assert.DoesNotContain("SelectCurrentCharacter", game.Do("screen"));
            // Tapping a control not on screen returns an error text instead of acting.
            Assert.StartsWith("error: nothing named 'SelectCurrentCharacter'", game.Do("tap SelectCurrentCharacter"));

            game.Do("tap Selected:BOARDS");
            game.Do("tap Next:Boards");
            object shop = Menu.Get(game, "ShopMain", "instance");
            // The equip handlers are called by reflection to bypass the hidden buttons; neither
            // the unowned board nor the unowned character gets kept.
            shop.GetType().GetMethod("SelectCurrentBoard").Invoke(shop, null);
            shop.GetType().GetMethod("SelectCurrentCharacter").Invoke(shop, null);
            Assert.Null(game.Pref("prefs_ActiveBoard"));
            Assert.Null(game.Pref("prefs_ActiveChar"));
            Assert.DoesNotContain("EQUIPPED", game.Do("screen"));
        }
    }

    // Each level is bought with coins at its own price; the grid shows the levels held, also after a restart.
    [Fact]
    public void PowerUpsAreUpgradedLevelByLevel()
    {
        using (var game = new GameSession(Save, "--development"))
        {
            // One tap gives 20,000 coins for the magnet upgrades.
            EnterShop(game, coinTaps: 1);
            game.Do("tap Selected:ITEMS");
            // No level row is shown before any magnet level is bought.
            Assert.DoesNotContain("Levels:", game.Do("screen"));
            game.Do("tap Purchase:BONUS_MAGNET");
            string shop = game.Do("screen");
            // After buying level 1 for 1000, the item offers level 2 for 3000 and shows one level
            // marker.
            Assert.Contains("  BONUS_MAGNET: description \"Coin Magnet level 2\" | price \"3000 coins\" | [Purchase:BONUS_MAGNET]\n"
                + "  Levels: Level(Clone) \"#\"\n", shop.Replace("\r", ""));
            game.Do("tap Purchase:BONUS_MAGNET");
            Assert.Contains("  Levels: Level(Clone) \"#\" | Level(Clone) \"#\"\n", game.Do("screen").Replace("\r", ""));
            // Two levels held are kept as PowerUp0 2; coins are 20,000 minus 1000 minus 3000,
            // which is 16,000.
            Assert.Equal(2, game.Pref("PowerUp0"));
            Assert.Equal(16000, game.Pref("SIS_funds_coins"));
            // Each level is its own good; the second purchase is kept as BONUS_MAGNET_2.
            Assert.Equal(1, (int)Goods(game)["BONUS_MAGNET_2"]);
            game.Do("quit");
        }
        using (var game = new GameSession(Save))
        {
            EnterShop(game);
            game.Do("tap Selected:ITEMS");
            // After the restart the item offers level 3 for 6000 and still shows the two markers
            // held.
            Assert.Contains("  BONUS_MAGNET: description \"Coin Magnet level 3\" | price \"6000 coins\" | [Purchase:BONUS_MAGNET]\n"
                + "  Levels: Level(Clone) \"#\" | Level(Clone) \"#\"\n", game.Do("screen").Replace("\r", ""));
        }
    }
}
