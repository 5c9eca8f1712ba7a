using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.PenAccess;
using Garroza.Tiptoi.UILayer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs from the start of the app, driven through the player as a person would: the account overlay and
    /// the user hub, the settings overlay, the tutorial and the help screen, the forced app update and the error
    /// popups. Each test starts on an empty data folder against the shared backend stand-in (or one of its own).
    /// </summary>
    public class AccountJobTests : PlayerTest
    {
        private readonly BackendFixture _fixture;

        public AccountJobTests(BackendFixture fixture) => _fixture = fixture;

        /// <summary>
        /// The listing has one line per object: its path, two spaces, then its shown text in quotes
        /// or a state such as "toggled=True"; TextOf takes the part after the first double space of
        /// the line that ends a path with the given name, or null when no line matches.
        /// </summary>
        private static string Describe() => Player.Program.Describe();

        /// <summary>As the base's, telling what is shown when it never comes.</summary>
        private new static void WaitShown(string name, float seconds = 20)
        {
            // Engine.RunUntil returns false on timeout, and the failure message then carries the
            // whole listing to show what was on screen instead.
            if (!Engine.RunUntil(() => Shown(name), seconds)) Assert.Fail($"'{name}' is not shown:\n{Describe()}");
        }

        /// <summary>
        /// Localized texts are compared wrapped in quotes, because that is how the listing shows
        /// them.
        /// </summary>
        private static string L(string key) => LocalizationManager.Instance.Get(key);

        /// <summary>The text that show lists for the object at the end of the path.</summary>
        private static string TextOf(string name) =>
            Describe().Split('\n').Where(l => l.Contains("/" + name + "  ")).Select(l => l.Substring(l.IndexOf("  ", StringComparison.Ordinal) + 2).Trim()).FirstOrDefault();

        /// <summary>The app ends as a process ends and is opened again on the same data folder.</summary>
        private static void Restart()
        {
            // Connection checks are stopped and the drive search is allowed to finish, up to 15
            // seconds, before the engine is reset. This keeps background pen work from running
            // into the reset.
            PenService.Instance.StopConnectionChecks();
            Engine.RunUntil(() => !PenAllDrivesInspector.IsSearching, 15);
            Engine.Reset();
            // The handler-clearing method is private to EngineTest and reached by reflection; if
            // it is renamed, GetMethod returns null and Invoke throws.
            typeof(EngineTest).GetMethod("ForgetStaticHandlers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            // The second start reuses the same data folder, so persisted login and settings are
            // read back.
            Player.Program.Start();
        }

        private JsonElement? StoredUser(string mail)
        {
            // Reads the backend's stored users straight from its store file; returns null when the
            // file does not exist yet or no entry has the given mail.
            var file = Path.Combine(_fixture.Backend.Store, "users.json");
            if (!File.Exists(file)) return null;
            // The document is disposed when the method returns, so a match is returned through
            // Clone, which stays readable afterwards.
            using var users = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var user in users.RootElement.EnumerateArray())
                if (user.GetProperty("mail").GetString() == mail) return user.Clone();
            return null;
        }

        private static void Register(string mail)
        {
            // The welcome page is only there when the overlay opened on it. After a detour through
            // login and back, the register page is already shown and this click is skipped.
            if (Shown("AccountWelcomeDisplay/_registerButton")) Click("AccountWelcomeDisplay/_registerButton");
            Click("_accountGenderDropdown/_dropdownButton");
            // This item is the one the first test expects to be stored as gender "f".
            Click("Item/_button#2");
            Type("RegisterDisplay/_prenameInputField", "Jane");
            Type("RegisterDisplay/_surnameInputField", "Doe");
            Type("RegisterDisplay/_emailInputField", mail);
            // The toggle starts off, so one click stores newsletter as true.
            Click("RegisterDisplay/_newsletterToggle");
            Click("RegisterDisplay/_registerButton");
            // A single-button popup confirms the registration; after closing it, the welcome steps
            // continue with the tutorial prompt.
            WaitShown("OneButtonPopup/_button");
            Click("OneButtonPopup/_button");
            FinishWelcome();
        }

        private static void LogIn(string mail, string password, bool stayLoggedIn)
        {
            Type("LoginDisplay/_emailInputField", mail);
            Type("LoginDisplay/_passwordInputField", password);
            // Each click flips the toggle, so it is clicked only when staying logged in is wanted;
            // the tests rely on it starting off.
            if (stayLoggedIn) Click("LoginDisplay/_stayLoggedInToggle");
            Click("LoginDisplay/_loginButton");
        }

        /// <summary>The hub's login button opens the account overlay; before a first login it shows the welcome page.</summary>
        private static void OpenLogin()
        {
            Click("UserHubRegion/_loginButton/button");
            // Either page can come up first, so the wait accepts both; the welcome page is then
            // passed through to the login page.
            RunUntil(() => Shown("AccountWelcomeDisplay/_loginButton") || Shown("LoginDisplay/_loginButton"));
            if (Shown("AccountWelcomeDisplay/_loginButton")) Click("AccountWelcomeDisplay/_loginButton");
            WaitShown("LoginDisplay/_loginButton");
        }

        /// <summary>Closes the welcome steps after boot: the account overlay, the tutorial prompt, the pen reminder.</summary>
        private static void SkipWelcome()
        {
            Click("AccountOverlay/_closeButton");
            FinishWelcome();
        }

        /// <summary>The welcome steps after the account overlay: the tutorial prompt and the pen reminder.</summary>
        private static void FinishWelcome()
        {
            WaitShown("TutorialPromptOverlay/_closeButton");
            Click("TutorialPromptOverlay/_closeButton");
            DismissPenReminder();
        }

        /// <summary>The reminder to connect a pen comes once a start, unless a pen is connected.</summary>
        private static void DismissPenReminder()
        {
            // The reminder may not come at all, so a 10-second timeout returns quietly instead of
            // failing.
            if (!Engine.RunUntil(() => Shown("ConnectPenPopup/_button"), 10)) return;
            Click("ConnectPenPopup/_button");
            // Waiting for the popup to close keeps the next click from landing on it.
            RunUntil(() => !Shown("ConnectPenPopup/_button"));
        }

        // ---------------------------------------------------------------- 1. account

        [Fact]
        public void AccountRegistersLogsInStaysLoggedInAndLogsOut()
        {
            // The backend store is shared, so each run registers a fresh address; "N" formats the
            // Guid as 32 hex digits, of which the first 8 are used.
            var mail = "jane." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@doe.example";
            Boot();
            WaitShown("AccountWelcomeDisplay/_registerButton");
            // At a first start the overlay offers the welcome page, not the login page.
            Assert.DoesNotContain("/LoginDisplay/", Describe());

            // empty and malformed fields show their errors and nothing is sent
            var registrations = _fixture.Backend.CountRequests("POST /api/v2/user");
            Click("AccountWelcomeDisplay/_registerButton");
            Click("RegisterDisplay/_registerButton");
            Assert.Equal($"\"{L("account_overlay_register_error_gender")}\"", TextOf("_accountGenderDropdown/_errorTextMesh"));
            Assert.NotNull(TextOf("_prenameInputField/errorTextMesh"));
            Type("RegisterDisplay/_emailInputField", "jane-at-doe");
            Click("RegisterDisplay/_registerButton");
            // One second of frames lets the email check run before its error text is read.
            Engine.RunFor(1);
            Assert.NotNull(TextOf("RegisterDisplay/_emailInputField/errorTextMesh"));
            Assert.Equal(registrations, _fixture.Backend.CountRequests("POST /api/v2/user"));

            // Going to login and back reaches the register page without the welcome page, which
            // exercises Register's conditional click.
            Click("RegisterDisplay/_goToLoginButton");
            Click("LoginDisplay/_goToRegisterButton");
            Register(mail);
            var stored = StoredUser(mail);
            Assert.NotNull(stored);
            Assert.Equal("f", stored.Value.GetProperty("gender").GetString());
            Assert.Equal("Doe", stored.Value.GetProperty("lastname").GetString());
            Assert.True(stored.Value.GetProperty("newsletter").GetBoolean());

            // the hub's login button opens the overlay; a wrong password is refused
            OpenLogin();
            LogIn(mail, "wrong", false);
            RunUntil(() => TextOf("LoginDisplay/_loginFailedTextMesh") != null);
            // GetOrElse(null) returning null means no user is logged in after the refusal.
            Assert.Null(TiptoiServices.CurrentUser.GetOrElse(null));

            // the right one logs in without staying logged in: the next start asks again, at the login page
            LogIn(mail, BackendProcess.DefaultPassword, false);
            RunUntil(() => TiptoiServices.CurrentUser.IsPresent);
            Assert.Equal($"\"{L("header_userhub_logged_in")}\"", TextOf("UserHubRegion/_loginButton/_textMesh"));
            // Without staying logged in, the next start shows the login page, because a login has
            // happened before, and no user is present.
            Restart();
            RunUntil(IsNormal, 30);
            WaitShown("LoginDisplay/_loginButton");
            Assert.False(TiptoiServices.CurrentUser.IsPresent);

            // staying logged in: the next start logs in by itself
            LogIn(mail, BackendProcess.DefaultPassword, true);
            RunUntil(() => TiptoiServices.CurrentUser.IsPresent);
            Restart();
            RunUntil(IsNormal, 30);
            // With staying logged in, the user comes back after the restart without the overlay
            // being shown.
            RunUntil(() => TiptoiServices.CurrentUser.IsPresent);
            Assert.DoesNotContain("/AccountOverlay/", Describe());

            // the hub's widget shows the user and logs out
            Click("UserHubRegion/_loginButton/button");
            Assert.Equal($"\"{mail}\"", TextOf("_accountWidget/_emailTextMesh"));
            Assert.Equal("\"Doe, Jane\"", TextOf("_accountWidget/_nameTextMesh"));
            Click("_accountWidget/_logoutButton");
            Assert.False(TiptoiServices.CurrentUser.IsPresent);
            Assert.Equal($"\"{L("header_userhub_login")}\"", TextOf("UserHubRegion/_loginButton/_textMesh"));
        }

        [Fact]
        public void AccountPasswordResetNamesAnUnknownAddressAndConfirmsAKnownOne()
        {
            var mail = "reset." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@doe.example";
            Boot();
            WaitShown("AccountWelcomeDisplay/_registerButton");
            Register(mail);
            OpenLogin();

            // The reset popup checks the address against the backend. The "nobody." prefix makes
            // an address that was never registered, and the popup stays open with an error.
            Click("LoginDisplay/_resetPasswordButton");
            WaitShown("TwoButtonInputFieldPopup/confirmButton");
            Type("TwoButtonInputFieldPopup/_inputField", "nobody." + mail);
            Click("TwoButtonInputFieldPopup/confirmButton");
            RunUntil(() => TextOf("TwoButtonInputFieldPopup/_inputField/errorTextMesh") == $"\"{L("account_overlay_login_error_nonexistent_email")}\"");

            // Only successful reset requests are counted, and exactly one more must follow the
            // known address.
            var resets = _fixture.Backend.Requests.Count(r => r.Contains("/password-reset -> 200"));
            Type("TwoButtonInputFieldPopup/_inputField", mail);
            Click("TwoButtonInputFieldPopup/confirmButton");
            WaitShown("OneButtonPopup/_button");
            Assert.Contains(mail, TextOf("OneButtonPopup/_messageTextMesh"));
            Assert.Equal(resets + 1, _fixture.Backend.Requests.Count(r => r.Contains("/password-reset -> 200")));
        }

        // ---------------------------------------------------------------- 3. settings

        [Fact]
        public void SettingsTogglesAreKeptAcrossARestartAndTheLanguageSwitchReboots()
        {
            Boot();
            SkipWelcome();
            Click("_settingsButton/button");
            WaitShown("SettingsOverlay/_trackingEnabledToggle");
            // Tracking starts enabled after a boot; each toggle click is written to
            // PersistenceManager at once, as the next asserts show.
            Assert.Equal("toggled=True", TextOf("SettingsOverlay/_trackingEnabledToggle"));
            Click("SettingsOverlay/_trackingEnabledToggle");
            Click("SettingsOverlay/_automaticFirmwareUpdatesToggle");
            Assert.False(PersistenceManager.Instance.TrackingIsEnabled);
            Assert.True(PersistenceManager.Instance.AutoUpdateFirmware);

            Restart();
            RunUntil(IsNormal, 30);
            // After this restart the account overlay comes back, but the tutorial prompt is not
            // waited for; only the overlay and the pen reminder are closed.
            WaitShown("AccountOverlay/_closeButton");
            Click("AccountOverlay/_closeButton");
            DismissPenReminder();
            Click("_settingsButton/button");
            WaitShown("SettingsOverlay/_trackingEnabledToggle");
            Assert.Equal("toggled=False", TextOf("SettingsOverlay/_trackingEnabledToggle"));
            Assert.Equal("toggled=True", TextOf("SettingsOverlay/_automaticFirmwareUpdatesToggle"));

            // French: confirm, the app reboots (config, catalog, index) and shows French
            var catalogs = _fixture.Backend.CountRequests("GET /api/v2/catalog/fr_FR");
            Click("_languageSwitcher/_dropDownRectButton");
            // The second item of the language list is French, as the asserts on the preferred
            // language and the label confirm.
            Click("_dropDownRectMono/_itemsContainer/Item1/_button");
            WaitShown("TwoButtonPopup/confirmButton");
            Click("TwoButtonPopup/confirmButton");
            RunUntil(() => _fixture.Backend.CountRequests("GET /api/v2/catalog/fr_FR") > catalogs, 30);
            RunUntil(IsNormal, 30);
            Assert.Equal(LanguageKind.fr, LocalizationManager.Instance.PreferredLanguage);
            Assert.Equal(Garroza.Tiptoi.Common.Language.FRENCH, ManagerService.Instance.Language);
            // The reboot also fetched the French config, and the footer shows the French privacy
            // text.
            Assert.True(_fixture.Backend.CountRequests("GET /api/v2/config/fr_FR/MAC") > 0);
            Assert.Contains("privacy_french", TextOf("FrameFooter/_legalNoticeTextMesh"));
            Click("_settingsButton/button");
            WaitShown("SettingsOverlay/_languageSwitcher/_buttonTextMesh");
            Assert.Equal($"\"{L("language_french")}\"", TextOf("SettingsOverlay/_languageSwitcher/_buttonTextMesh"));
        }

        // ---------------------------------------------------------------- 4. tutorial and help

        [Fact]
        public void TutorialPagesWithDotsAndButtonsAndTheHelpScreenOpensItsLinks()
        {
            Boot();
            Click("AccountOverlay/_closeButton");
            WaitShown("TutorialPromptOverlay/_startTutorialButton");
            Click("TutorialPromptOverlay/_startTutorialButton");
            WaitShown("TutorialOverlay/_textMesh");
            Assert.Equal($"\"{L("tutorial_download_page_1")}\"", TextOf("TutorialOverlay/_textMesh"));
            // The previous button is hidden on the first page and the next button on the last one;
            // the dots address pages from zero, so dot 2 opens page 3.
            Assert.False(Shown("TutorialOverlay/_previousButton"));
            Click("TutorialOverlay/_nextButton");
            Assert.Equal($"\"{L("tutorial_download_page_2")}\"", TextOf("TutorialOverlay/_textMesh"));
            Click("TutorialOverlay/_paginator/TutorialPaginatorDot2/_button");
            Assert.Equal($"\"{L("tutorial_download_page_3")}\"", TextOf("TutorialOverlay/_textMesh"));
            Assert.False(Shown("TutorialOverlay/_nextButton"));
            Click("TutorialOverlay/_previousButton");
            Assert.Equal($"\"{L("tutorial_download_page_2")}\"", TextOf("TutorialOverlay/_textMesh"));
            // The complete button is only reached from the last page, so the test steps forward
            // again before finishing.
            Click("TutorialOverlay/_nextButton");
            Click("TutorialOverlay/_completeButton");
            RunUntil(() => !Shown("TutorialOverlay/_textMesh"));
            DismissPenReminder();

            // The program logs opened links to standard error, so it is captured here and restored
            // in the finally block even when an assert fails.
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                Click("NavigationBarButton/button#4");
                WaitShown("HelpScreen/_headlineTextMesh");
                // Counts the help items by their button lines in the listing; six are expected.
                var items = Describe().Split('\n').Count(l => l.Contains("/HelpScreen/") && l.EndsWith("/_button  [button]"));
                Assert.Equal(6, items);
                // Items 1 to 5 open links. Item 0 opens the tutorial and is clicked last, so its
                // overlay does not cover the others.
                for (var i = 1; i < items; i++) Click($"HelpItem{i}/_button");
                Click("HelpItem0/_button");
                WaitShown("TutorialOverlay/_textMesh");
                // The tutorial opened from help has no complete button.
                Assert.False(Shown("TutorialOverlay/_completeButton"));
            }
            finally
            {
                Console.SetError(error);
            }
            // Substring(10) drops the 10-character "[OpenURL] " prefix, leaving the link.
            var opened = log.ToString().Split('\n').Where(l => l.StartsWith("[OpenURL] ")).Select(l => l.Substring(10).Trim()).ToList();
            // Each of the five link items opened a different address, including the terms and the
            // legal notice.
            Assert.Equal(5, opened.Distinct().Count());
            Assert.Contains(ExternalLinks.GetTermsOfServiceUrl(), opened);
            Assert.Contains(ExternalLinks.GetLegalNoticeUrl(), opened);
        }

        // ---------------------------------------------------------------- 5. app update

        [Fact]
        public void ForcedUpdateQuitsWhenDeclinedAndOpensTheDownloadedInstallerWhenAccepted()
        {
            // A backend of this test's own, whose minimum manager version forces the update popup;
            // the using block disposes it at the end.
            using var backend = new BackendProcess(new Dictionary<string, string> { ["BACKEND_MIN_MANAGER_VERSION"] = "2.0.0" });
            using (_fixture.Use(backend))
            {
                Player.Program.Start();
                WaitShown("TwoButtonPopup/denyButton", 30);
                Click("TwoButtonPopup/denyButton");
                // Declining quits before the app reaches its normal state.
                RunUntil(() => Engine.QuitRequested, 15);
                Assert.False(IsNormal());

                Restart();
                WaitShown("TwoButtonPopup/confirmButton", 30);
                Click("TwoButtonPopup/confirmButton");
                WaitShown("OneButtonPopup/_button", 30);
                // Accepting downloads exactly one non-empty file under cache/manager, with the
                // version in its path, through exactly one successful download request.
                var installer = Directory.GetFiles(Path.Combine(DataPath, "cache", "manager"), "*", SearchOption.AllDirectories);
                Assert.Single(installer);
                Assert.Contains("2.0.0", installer[0]);
                Assert.True(new FileInfo(installer[0]).Length > 0);
                Assert.Equal(1, backend.Requests.Count(r => r.StartsWith("GET /files/manager/") && r.EndsWith("-> 200")));

                // OK opens the installer with the desktop's opener (its stand-in logs the file) and the app quits
                var opened = Path.Combine(DataPath, "opened.log");
                // Prepending the stubs folder, with ":" as the separator, makes its opener run in
                // place of the desktop's; OPENER_LOG tells it where to write. Both are reset in
                // finally.
                var path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs/Desktop") + ":" + path);
                Environment.SetEnvironmentVariable("OPENER_LOG", opened);
                try
                {
                    Click("OneButtonPopup/_button");
                    RunUntil(() => Engine.QuitRequested, 15);
                    // the app has quit: no more frames, the opener is waited for in real time
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(opened) && new FileInfo(opened).Length > 0, 15000));
                    Assert.Equal("[xdg-open] " + installer[0], File.ReadAllText(opened).Trim());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                    Environment.SetEnvironmentVariable("OPENER_LOG", null);
                }
            }
        }

        // ---------------------------------------------------------------- 6. errors

        [Fact]
        public void NoBackendAtStartShowsTheNetworkPopupThatQuitsAndTheNextStartBoots()
        {
            // Points the app at an address other than the fixture's backend for this start only;
            // the finally block restores the fixture's URL before the restart.
            Environment.SetEnvironmentVariable("BACKEND_URL", "http://127.0.0.1:9");
            try
            {
                Player.Program.Start();
                WaitShown("OneButtonPopup/_button", 30);
                Assert.Equal($"\"{L("popup_error_bootup_no_internet_head")}\"", TextOf("OneButtonPopup/_headlineTextMesh"));
                Click("OneButtonPopup/_button");
                RunUntil(() => Engine.QuitRequested, 15);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BACKEND_URL", _fixture.Backend.Url);
            }

            // The next start on the same data folder shows the tracking popup; after confirming
            // it, the app reaches its normal state on the download screen.
            Restart();
            WaitShown("TrackingPopup/confirmButton", 30);
            Click("TrackingPopup/confirmButton");
            RunUntil(IsNormal, 30);
            WaitShown("_activeScreenContainer/DownloadScreen");
        }
    }
}
