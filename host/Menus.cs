/*
 * Builds the main menu state canvas. Its Home sub-canvas carries the top bar, the scores, the
 * start buttons and the side menu. The profile, name setter, daily mission, achievements,
 * leaderboard, consent and game-sync popups sit beside Home under the menu object, and all of them
 * start inactive except consent. Menus returns the SettingsGameSync it creates through an out
 * parameter, because MainScene.Build later passes it to Settings for the connect button. Settings
 * and Overlays build canvases outside the states array; Settings is driven by a
 * SettingsStateMachine with one child canvas per SettingsState. Most wiring goes through Ui.Set by
 * member name, so those strings must match the game components' members.
 */
using InfiniteRunner.Game.GUI;
using SIS;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The main menu canvas with its panels and popups, the settings canvas, and the always-on overlays
    // (achievement toasts, the info panel and loader, the curtain, the store's messages).
    static partial class MainScene
    {
        // A development build (the option --development), which shows the developer panel in the settings.
        public static bool Development;

        static void Menus(Canvas[] states, out SettingsGameSync gameSync)
        {
            CanvasLogicMainMenu menu = State<CanvasLogicMainMenu>(states, GUIState.MainMenu);
            Transform t = menu.transform;
            // The badge animation scales to 1.2 times its size over one second. The main badge and
            // the three side-menu badges are assigned further down.
            NotificationDisplayer badges = menu.gameObject.AddComponent<NotificationDisplayer>();
            badges.TargetScale = 1.2f;
            badges.AnimationTimeSeconds = 1f;

            // The menu's front, which ToggleBackground hides to show the mountain behind; the popups are not in it.
            Canvas home = Ui.Canvas("Home", t);
            // Anything added under h belongs to the front that gets hidden. The popups below are
            // added under t instead.
            Transform h = home.transform;
            Transform top = Ui.Obj("TopBar", h).transform;
            Funds(top);
            // This label and the profile's label are later handed to the menu together as
            // usernameGetters.
            UsernameGetter name = Ui.Text(top, "Username").gameObject.AddComponent<UsernameGetter>();
            Ui.Click(top, ClickType.ShowNameSetter);
            Ui.Set(menu, "avatarImage", Ui.Add<Image>(top, "Avatar"));
            // One avatar sprite for each CharName value below MaxValue, so the count follows the
            // enum.
            Ui.Set(menu, "characterAvatars", Ui.Sprites("avatar", (int)InfiniteRunner.Game.CharName.MaxValue));

            Transform scores = Ui.Obj("Scores", h).transform;
            // The Highscore label sets no dataType and so keeps GetDataForUI's default. The other
            // two labels choose LastScore and StartText.
            Ui.Text(scores, "Highscore").gameObject.AddComponent<GetDataForUI>();
            Ui.Set(Ui.Text(scores, "LastScore").gameObject.AddComponent<GetDataForUI>(), "dataType", GetDataForUI.DataType.LastScore);
            Ui.Set(Ui.Text(h, "StartText").gameObject.AddComponent<GetDataForUI>(), "dataType", GetDataForUI.DataType.StartText);
            Text version = Ui.Text(h, "Version", "v");
            // VersionDisplayer is given the same Text it sits on, which starts as "v".
            version.gameObject.AddComponent<VersionDisplayer>().textVersion = version;

            Ui.Clicks(h, ClickType.StartGame, ClickType.Multiplayer, ClickType.Shop);
            // The ShowMenu button's badge becomes the main notification, separate from the three
            // keyed badges on the side menu.
            badges.mainNotification = Badge(Ui.Click(h, ClickType.ShowMenu), "");
            HideBackground hide = menu.gameObject.AddComponent<HideBackground>();
            hide.bckgToHide = home;
            // The toggle button itself sits inside Home, so it is listed as an exception to what
            // is hidden.
            hide.exceptions = new[] { Ui.Button(h, "ToggleBackground", hide.ToggleBackground).gameObject };
            // The curtain is a child of the menu, not of Home, and starts as fully transparent
            // black. An alpha of 0.8 and 0.5 seconds set how dark it gets and how long the fade
            // takes.
            hide.curtain = Ui.Add<Image>(t, "Curtain");
            hide.curtain.color = new Color(0f, 0f, 0f, 0f);
            hide.unfadedCurtainAlpha = 0.8f;
            hide.fadingTime = 0.5f;

            // The side menu slides in and out by its animator; only while open can its buttons be seen.
            PanelAnimator side = Ui.Add<PanelAnimator>(h, "SideMenu");
            side.panelAnimator = side.gameObject.AddComponent<Animator>();
            // The controller is built with two states, named Open and Close.
            side.panelAnimator.runtimeAnimatorController = Ui.Controller("SideMenu", "Open", "Close");
            Screen.ShowIf(side.gameObject, () => side.IsMenuOpen);
            Ui.Click(side.transform, ClickType.ShowPlayerProfile);
            badges.notifications = new[]
            {
                Badge(Ui.Click(side.transform, ClickType.ShowDailyMission), _Cn.notification_daily),
                Badge(Ui.Click(side.transform, ClickType.ShowAchievements), _Cn.notification_achievements),
                Badge(Ui.Click(side.transform, ClickType.Missions), _Cn.notification_missions),
            };
            Ui.Clicks(side.transform, ClickType.ShowLeaderboard, ClickType.OpenSettings, ClickType.ShareHighscore, ClickType.MoreApps);

            // Created inactive. PanelLogicStats is filled before the Username label and the hide
            // button are added.
            GameObject profile = Ui.Obj("PlayerProfile", t, false);
            Ui.Fill(profile.AddComponent<PanelLogicStats>());
            UsernameGetter profileName = Ui.Text(profile.transform, "Username").gameObject.AddComponent<UsernameGetter>();
            Ui.Click(profile.transform, ClickType.HidePlayerProfile);
            Ui.Set(menu, "statsAndProfilePanel", profile);
            Ui.Set(menu, "usernameGetters", new[] { name, profileName });

            GameObject setter = Ui.Obj("NameSetter", t, false);
            InputField input = Ui.Add<InputField>(setter.transform, "OnInputValueChanged");
            // The listener discards the new text and calls the menu's parameterless handler.
            input.onValueChanged.AddPersistentListener(text => menu.OnInputValueChanged());
            Ui.Set(menu, "usernameSetterPanel", setter);
            Ui.Set(menu, "usernameInput", input);
            // The SetName button and the hint text are wired as two separate objects, one for the
            // enabled state and one for the disabled state.
            Ui.Set(menu, "setNameButtonEnabled", Ui.Button(setter.transform, "SetName", menu.SetName).gameObject);
            Ui.Set(menu, "setNameButtonDisabled", Ui.Text(setter.transform, "SetNameDisabled", "at least 3 characters").gameObject);
            Ui.Click(setter.transform, ClickType.HideNameSetter);

            GameObject daily = Ui.Obj("DailyMission", t, false);
            Ui.Set(menu, "dailyMissionPopup", daily);
            // The daily popup has a CanvasGroup of its own, and its complete and incomplete states
            // are two separate labels.
            Ui.Set(menu, "dailyMissionCanvasGroup", daily.AddComponent<CanvasGroup>());
            Ui.Set(menu, "dailyMissionDescriptionText", Ui.Text(daily.transform, "dailyMissionDescriptionText"));
            Ui.Set(menu, "dailyMissionTimeLeftText", Ui.Text(daily.transform, "dailyMissionTimeLeftText"));
            Ui.Set(menu, "dailyMissionIncomplete", Ui.Text(daily.transform, "dailyMissionIncomplete", "not done yet").gameObject);
            Ui.Set(menu, "dailyMissionComplete", Ui.Text(daily.transform, "dailyMissionComplete", "done!").gameObject);
            Ui.Clicks(daily.transform, ClickType.StartGameFromDaily, ClickType.HideDailyMission);

            GameObject achievements = Ui.Obj("Achievements", t, false);
            AchievementGUI list = achievements.AddComponent<AchievementGUI>();
            // Engine.Prefab runs the callback to set up the template, and GetComponent then takes
            // the filled cell view from it. The header and the content rows are separate
            // templates.
            Ui.Set(list, "achievementCellViewHeader", Engine.Prefab("Header", go => Ui.Fill(go.AddComponent<AchievementCellViewHeader>())).GetComponent<AchievementCellViewHeader>());
            Ui.Set(list, "achievementCellViewContent", Engine.Prefab("Row", go => Ui.Fill(go.AddComponent<AchievementCellViewContent>())).GetComponent<AchievementCellViewContent>());
            Ui.Fill(list);
            Ui.Click(achievements.transform, ClickType.HideAchievements);
            Ui.Set(menu, "achievementsPanel", achievements);

            GameObject leaderboard = Ui.Obj("Leaderboard", t, false);
            LeaderboardGUI board = leaderboard.AddComponent<LeaderboardGUI>();
            // A row's highlight (the player's own rows) prints as its text.
            Ui.Set(board, "leaderboardCellView", Engine.Prefab("Entry", go => Ui.Fill(go.AddComponent<LeaderboardCellView>()).topItemBg.AddComponent<Text>().text = "highlighted").GetComponent<LeaderboardCellView>());
            // This loader, like every Loader result, is a text carrying a LoadingCircle.
            Ui.Set(board, "loader", Loader(leaderboard.transform, "loader", "Loading...").gameObject);
            Ui.Fill(board);
            Ui.Click(leaderboard.transform, ClickType.HideLeaderboard);
            Ui.Set(menu, "leaderboardPanel", leaderboard);

            // Consent is the one popup built active.
            Ui.Set(menu, "consentFormPanel", Consent(t));
            // The sync popups are created under the menu object, and their component is returned
            // for Settings.
            gameSync = GameSync(t);
        }

        // A count badge on a button: its text shows the count (the main one the total).
        static NotificationDisplayer.Notification Badge(Button button, string key)
        {
            // The badge is a Text with an Image added to the same object. The Notification pairs
            // the key with that object.
            Text text = Ui.Text(button.transform, "Badge");
            text.gameObject.AddComponent<Image>();
            return new NotificationDisplayer.Notification { key = key, guiObject = text.gameObject };
        }

        // The coin and ski pass balances, counted by the game's MyUpdateFunds.
        static void Funds(Transform parent)
        {
            // Each pass makes one label. "coins" is named Coins and the other currency Skipasses,
            // while currency keeps the lowercase key.
            foreach (string currency in new[] { "coins", "skipass" })
            {
                MyUpdateFunds funds = Ui.Text(parent, currency == "coins" ? "Coins" : "Skipasses").gameObject.AddComponent<MyUpdateFunds>();
                // label is the Text that Ui.Text created on this same object.
                funds.label = funds.GetComponent<Text>();
                funds.currency = currency;
            }
        }

        static Text Loader(Transform parent, string name, string text)
        {
            Text loader = Ui.Text(parent, name, text);
            // The LoadingCircle is pointed at the text's own transform. The result stays active,
            // and callers turn it off themselves, as Overlays does.
            Ui.Set(loader.gameObject.AddComponent<LoadingCircle>(), "rectComponent", loader.transform);
            return loader;
        }

        // First-launch consent: both checkboxes, the links, and Continue (enabled once the policy is ticked).
        static GameObject Consent(Transform parent)
        {
            GameObject panel = Ui.Obj("Consent", parent);
            Transform t = panel.transform;
            ConsentController consent = panel.AddComponent<ConsentController>();
            Ui.Set(consent, "thisPanel", panel);
            Ui.Set(consent, "consentTitle", Ui.Text(t, "consentTitle"));
            Ui.Set(consent, "consentDescription", Ui.Text(t, "consentDescription"));
            // The privacy checkbox is created with false and the interest-based ads checkbox with
            // true. Each label is a child of its toggle.
            Toggle privacy = Ui.Checkbox(t, ClickType.CheckboxPrivacyPolicy, false);
            Ui.Set(consent, "privayPolicyToggle", privacy);
            Ui.Set(consent, "checkboxPrivacyPolicy", Ui.Text(privacy.transform, "label"));
            Toggle ads = Ui.Checkbox(t, ClickType.CheckboxInterestBasedAds, true);
            Ui.Set(consent, "interestBasedAdsToggle", ads);
            Ui.Set(consent, "checkboxInterestBasedAds", Ui.Text(ads.transform, "label"));
            // Continue is wired three ways: the button itself, a gradient on it, and a Shadow
            // image as its child.
            Button next = Ui.Click(t, ClickType.ContinueConsent);
            Ui.Set(consent, "continueButton", next);
            Ui.Set(consent, "continueButtonUIGradient", next.gameObject.AddComponent<UIGradient>());
            Ui.Set(consent, "continueButtonShadow", Ui.Add<Image>(next.transform, "Shadow"));
            Ui.Set(consent, "learnMoreDescription", Ui.Text(t, "learnMoreDescription"));
            // The link labels are children of their PrivacyPolicyButton and TermsOfServiceButton
            // clicks. The opt-out button gets no label.
            Ui.Set(consent, "learnMorePrivacyPolicyLink", Ui.Text(Ui.Click(t, ClickType.PrivacyPolicyButton).transform, "label"));
            Ui.Set(consent, "learnMoreTermsOfServiceLink", Ui.Text(Ui.Click(t, ClickType.TermsOfServiceButton).transform, "label"));
            Ui.Click(t, ClickType.DataOptOutButton);
            return panel;
        }

        // The Google Play link popups: "link your player?" and "restore player X?".
        static SettingsGameSync GameSync(Transform parent)
        {
            GameObject container = Ui.Obj("GameSync", parent, false);
            // The component goes on the parent, not on the inactive container, so it is active
            // from the start while the popups stay hidden.
            SettingsGameSync sync = parent.gameObject.AddComponent<SettingsGameSync>();
            Ui.Set(sync, "container", container);
            // Member names are built from the suffix. For Restore they are popupRestore,
            // descriptionTexRestore, acceptButtonRestore, declineButtonRestore and
            // closeButtonRestore.
            foreach (string popup in new[] { "Sync", "Restore" })
            {
                Transform p = Ui.Obj("popup" + popup, container.transform, false).transform;
                Ui.Set(sync, "popup" + popup, p.gameObject);
                Ui.Set(sync, "descriptionTex" + popup, Ui.Text(p, "description"));
                Ui.Set(sync, "acceptButton" + popup, Ui.Button(p, "OnClickAccept"));
                Ui.Set(sync, "declineButton" + popup, Ui.Button(p, "OnClickDecline"));
                // Close is named after the decline handler with a :Close suffix, so the loop makes
                // three buttons per popup.
                Ui.Set(sync, "closeButton" + popup, Ui.Button(p, "OnClickDecline:Close"));
            }
            // The popup is found by the name the loop gave it. If the names there change, Find
            // returns null and the lines below fail.
            Transform restore = container.transform.Find("popupRestore");
            // Highscore and Skipasses are objects under Restore. Their text labels are placed by
            // finding each object again by name.
            Ui.Set(sync, "scoreObject", Ui.Obj("Highscore", restore));
            Ui.Set(sync, "highscoreText", Ui.Text(restore.Find("Highscore"), "highscoreText"));
            Ui.Set(sync, "skipassObject", Ui.Obj("Skipasses", restore));
            Ui.Set(sync, "skipassText", Ui.Text(restore.Find("Skipasses"), "skipassText"));
            return sync;
        }

        // Settings: one canvas over the menu with a panel per SettingsState (the root, credits, licences).
        static void Settings(SettingsGameSync gameSync)
        {
            // Built inactive and kept outside the states array.
            Canvas settings = Ui.Canvas("Settings", null, false);
            Ui.Click(settings.transform, ClickType.GoBackSettings);
            var panels = new Canvas[(int)SettingsState.MaxSettingsState];
            // Every value from NoState up to, but not including, MaxSettingsState gets a child
            // canvas named after it, stored at its own index.
            for (SettingsState state = SettingsState.NoState; state < SettingsState.MaxSettingsState; state++)
                panels[(int)state] = Ui.Canvas(state.ToString(), settings.transform);
            SettingsStateMachine machine = Manager<SettingsStateMachine>();
            Ui.Set(machine, "settingsPanel", settings);
            machine.panels = panels;

            // The root panel is the SettingsMenu canvas. The switches, the connect button, the
            // links and the developer panel all go on it.
            Transform root = panels[(int)SettingsState.SettingsMenu].transform;
            SettingsController controller = root.gameObject.AddComponent<SettingsController>();
            // Each switch is named after the SettingsController handler it drives.
            foreach (var s in new[] { ("musicSwitch", "OnMusicChange"), ("sfxSwitch", "OnSFXChange"),
                ("tutorialSwitch", "OnTutorialChange"), ("interestBasedAdsSwitch", "OnInterestBasedAdsChange") })
                Ui.Set(controller, s.Item1, Ui.Switch(root, s.Item2));
            // This is why Settings takes gameSync: the connect button calls the sync component
            // that Menus built.
            Button connect = Ui.Button(root, "OnClickGameServiceSync", gameSync.OnClickGameServiceSync);
            Ui.Set(controller, "connectButton", connect);
            Ui.Set(controller, "connectText", Ui.Text(connect.transform, "connectText"));
            Ui.Set(controller, "connectDescription", Ui.Text(connect.transform, "connectDescription"));
            Ui.Set(controller, "connectButtonIcon", Ui.Add<Image>(connect.transform, "icon"));
            Ui.Set(controller, "connectButtonShadow", Ui.Add<Image>(connect.transform, "shadow"));
            Ui.Set(controller, "connectButtonBackground", Ui.Add<UIGradient>(connect.transform, "background"));
            Ui.Clicks(root, ClickType.SettingsCredits, ClickType.SettingsThirdPartyLibraries, ClickType.SettingsHelpAndSupport,
                ClickType.SettingsGameCenter, ClickType.SettingsNotifications, ClickType.PrivacyPolicyButton, ClickType.TermsOfServiceButton);
            // The developer panel is shown only in a development build.
            GameObject debug = Ui.Obj("Debug", root, Development);
            Ui.Clicks(debug.transform, ClickType.ResetPlayerPrefs, ClickType.ResetAchievements, ClickType.ThrowException, ClickType.AddCoins);
            Ui.Set(controller, "debugSettings", debug);
            Ui.Fill(controller);

            // Credits is a single fixed line of text.
            Ui.Text(panels[(int)SettingsState.Credits].transform, "Credits", "Snowboard runner, made with Unity");
            Transform licences = panels[(int)SettingsState.ThirdPartyLibraries].transform;
            // Each entry is a name and an address. The link object is named "OnClick:" plus the
            // name, and its Button calls the link's own OnClick.
            foreach (string[] library in new[] { new[] { "LeanTween", "https://github.com/dentedpixel/LeanTween" },
                new[] { "PlayGames", "https://github.com/playgameservices/play-games-plugin-for-unity" } })
            {
                SettingsThirdPartyLink link = Ui.Add<SettingsThirdPartyLink>(licences, "OnClick:" + library[0]);
                link.gameObject.AddComponent<Button>().onClick.AddPersistentListener(link.OnClick);
                // The address is wrapped in <i> rich-text tags so that it renders in italics.
                Ui.Set(link, "text", Ui.Text(link.transform, "link", "<i>" + library[1] + "</i>"));
            }
        }

        // Always on: the achievement toast, the info panel with its loader, the curtain, the store's messages.
        static void Overlays(ShopManager shop)
        {
            Canvas toasts = Ui.Canvas("Notification");
            CanvasLogicNotification notification = toasts.gameObject.AddComponent<CanvasLogicNotification>();
            // The toast starts at y = -100, so the ShowIf condition (y above 0) is false until the
            // toast is moved up. At y = 1 it holds.
            RectTransform toast = (RectTransform)Ui.Obj("Toast", toasts.transform).transform;
            toast.anchoredPosition = new Vector2(0f, -100f);
            Screen.ShowIf(toast.gameObject, () => toast.anchoredPosition.y > 0f);
            Ui.Set(notification, "notification", toast);
            Ui.Set(notification, "textNotification", Ui.Text(toast, "textNotification"));
            Ui.Set(notification, "textNotificationReward", Ui.Text(toast, "textNotificationReward"));
            Ui.Set(notification, "notificationIcon", Ui.Add<Image>(toast, "notificationIcon"));
            // Each notification lasts three seconds.
            Ui.Set(notification, "notificationDuration", 3f);
            Ui.Fill(notification);

            Canvas canvas = Ui.Canvas("PersistentUI");
            PersistentUI ui = canvas.gameObject.AddComponent<PersistentUI>();
            GameObject info = Ui.Obj("InfoPanel", canvas.transform, false);
            Text message = Ui.Text(info.transform, "infoPanelText");
            // Ok and Close both call ui.Hide, and both are children of the message text.
            Ui.Click(message.transform, ClickType.Ok, ui.Hide);
            Ui.Click(message.transform, ClickType.Close, ui.Hide);
            Ui.Set(ui, "infoPanel", info);
            Ui.Set(ui, "infoPanelText", message);
            Text loader = Loader(info.transform, "loaderText", "");
            // Loader returns an active text, so it is turned off here until it is needed.
            loader.gameObject.SetActive(false);
            Ui.Set(ui, "loader", loader.gameObject);
            Ui.Set(ui, "loaderText", loader);
            Image curtain = Ui.Add<Image>(canvas.transform, "Curtain");
            // This curtain is white and fully transparent, unlike the menu's black one.
            curtain.color = new Color(1f, 1f, 1f, 0f);
            Ui.Set(ui, "overlay", curtain);

            shop.messageWindow = Ui.Obj("ShopMessage", canvas.transform, false);
            shop.messageText = Ui.Text(shop.messageWindow.transform, "messageText");
            // The close button only deactivates the message window and makes no call into
            // ShopManager.
            Ui.Button(shop.messageWindow.transform, "CloseMessage", () => shop.messageWindow.SetActive(false));
        }
    }
}
