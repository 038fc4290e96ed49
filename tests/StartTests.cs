using Xunit;

// The start: the loading screen loads the game and signs in; the main menu shows what the game's
// own code put there; quit saves, and a second start on the same save folder finds it.
public class StartTests : GameTest
{
    [Fact]
    public void MainMenuShowsTheSavedStateAgainOnTheNextStart()
    {
        using (var game = new GameSession(Save, "--version", "2.5", "--development"))
        {
            string menu = game.Do("screen");
            Assert.StartsWith("== MainMenu ==", menu);
            Assert.Contains("TopBar: Coins \"0\" | Skipasses \"0\" | Username \"Player\"", menu);
            Assert.Contains("Scores: Highscore \"0\" | LastScore \"0\"", menu);
            Assert.Contains("Version \"v2.5\"", menu);
            Assert.Contains("[ ] CheckboxPrivacyPolicy", menu);
            // Signed in with the device (the server has no name for it yet, so the name setter opened).
            Assert.IsType<string>(game.Pref("prefs_UserId"));
            Assert.Contains("NameSetter: OnInputValueChanged <\"\">", menu);

            game.Do("tap CheckboxPrivacyPolicy");
            game.Do("tap ContinueConsent");
            game.Do("type OnInputValueChanged Rider 1");
            game.Do("tap SetName");
            game.Do("tap ShowMenu");
            game.Do("tap OpenSettings");
            game.Do("tap AddCoins");
            game.Do("quit");
        }
        using (var game = new GameSession(Save, "--version", "2.5"))
        {
            string menu = game.Do("screen");
            Assert.Contains("TopBar: Coins \"20.0 K\" | Skipasses \"0\" | Username \"Rider1\"", menu);
            Assert.DoesNotContain("Consent", menu);
            Assert.DoesNotContain("NameSetter:", menu);
            Assert.Contains("\"displayName\": \"Rider1\"", game.Store);
        }
    }
}
