using System;
using System.IO;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer;
using UnityEngine;
using Xunit;
using PlayerProgram = Player.Program;
using Language = Garroza.Tiptoi.Common.Language;

namespace Tests
{
    /// <summary>
    /// The pen jobs of the app as a person does them: the app started through the player's scene, a pen stand-in
    /// plugged and unplugged while it runs (holding the machine lock), and clicks on what is shown.
    /// </summary>
    public class PenScreenJobTests : PlayerTest
    {
        /// <summary>
        /// Every test uses this one mount; the machine lock keeps two runs on one machine from
        /// plugging there at once.
        /// </summary>
        private const string Mount = "/mnt/penscreen-pen";
        /// <summary>
        /// Field initializers run before the constructor, so the lock is taken before any pen is
        /// plugged; it waits up to ten minutes for another run to let go.
        /// </summary>
        private readonly FileStream _machineLock = TakeMachineLock();
        private readonly BackendFixture _fixture;

        /// <summary>
        /// Only the audio-pen test reads the fixture, through its backend's request log.
        /// </summary>
        public PenScreenJobTests(BackendFixture fixture) => _fixture = fixture;

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void HeaderShowsThePenPluggedAndUnpluggedWhileTheAppRuns()
        {
            BootAndCloseWelcome();
            Assert.Equal("Not connected", Text("PenStateRegion/_connectionTextMesh"));
            Assert.False(Shown("PenStateRegion/_ejectPenButton"));

            Plug("HEAD0001", "REV4", "GERMAN");
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Connected", 30);
            Assert.Equal("Pen", Text("PenStateRegion/_penTitleTextMesh"));
            // The expected text is computed the way the header shows it: free bytes over 1e9 with
            // two decimals and invariant culture. For example, 12345678901 bytes gives "12.35 GB
            // free".
            var free = new DriveInfo(Mount).AvailableFreeSpace / 1e9;
            Assert.Equal(free.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " GB free", Text("PenStateRegion/_diskSpaceTextMesh"));
            Assert.True(Shown("PenStateRegion/_ejectPenButton"));

            Unplug();
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Not connected", 30);
            Assert.False(Shown("PenStateRegion/_diskSpaceTextMesh"));
            Assert.False(Shown("PenStateRegion/_ejectPenButton"));
        }

        [Fact]
        public void PenScreenShowsThePenAndManagesItsContent()
        {
            BootAndCloseWelcome();
            // Copies two products' game files to where the app keeps downloads before the pen
            // comes, so the pen startup offers them and the computer grid lists them.
            Download("10002");
            Download("10003");
            Plug("SCRN0001", "REV7", "GERMAN", GameFile("Bauernhof.gme"), "xbook/one.rec");
            // startup offers the downloaded products: not now
            WaitShown("PictureListTogglePopup/denyButton", 30);
            Click("PictureListTogglePopup/denyButton");
            OpenPenScreen();

            Assert.Equal("_penGen3Sprite", PlayerProgram.Find("PenShowcase/_showcaseImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("Serial number: SCRN0001", Text("PenScreen/_penSerialNumberTextMesh"));
            Assert.Equal(new[] { "Entdecke den Bauernhof", "Starter-Set Bauernhof" }, Items("_penGridMono"));
            Assert.Equal(new[] { "Reise um die Welt", "Zahlen-Puzzle" }, Items("_pcGridMono"));

            // copy a downloaded product to the pen
            Click(ItemPath("_pcGridMono", "Reise um die Welt") + "/_installButton");
            // The file reaches the pen before the grid refreshes, so the two conditions are waited
            // for in turn.
            RunUntil(() => File.Exists(OnPen("Weltreise.gme")), 30);
            RunUntil(() => Items("_penGridMono").Contains("Reise um die Welt"), 30);
            ClosePopups();

            // delete a product from the computer
            var puzzle = LocalFile("10003");
            Assert.Equal("Delete from computer", Text(ItemPath("_pcGridMono", "Zahlen-Puzzle") + "/_deleteButtonTextMesh"));
            Click(ItemPath("_pcGridMono", "Zahlen-Puzzle") + "/_deleteButton");
            // The computer grid must end up empty, so the product just installed no longer counts
            // there either.
            RunUntil(() => !File.Exists(puzzle) && !Items("_pcGridMono").Any(), 15);

            // uninstall a product from the pen
            Click(ItemPath("_penGridMono", "Entdecke den Bauernhof") + "/_deleteButton");
            RunUntil(() => !File.Exists(OnPen("Bauernhof.gme")), 15);
            // Removing Bauernhof.gme takes both products that were listed for it off the pen grid,
            // leaving only the new install.
            RunUntil(() => Items("_penGridMono").SequenceEqual(new[] { "Reise um die Welt" }), 15);

            // delete the recordings
            Click("_usedItemsContainer/_deleteRecoringsItem/_deleteButton");
            WaitShown("TwoButtonPopup/confirmButton");
            Click("TwoButtonPopup/confirmButton");
            RunUntil(() => !File.Exists(OnPen("xbook/one.rec")), 15);
        }

        [Fact]
        public void PenScreenChecksCorruptFilesHidesTheAudioTabAndEjects()
        {
            BootAndCloseWelcome();
            var corrupt = Path.Combine(DataPath, "ZahlenPuzzle.gme");
            var bytes = File.ReadAllBytes(GameFile("ZahlenPuzzle.gme"));
            // XOR with 0x55 changes one byte and keeps the length, so the file still looks like a
            // game but fails the check; the stubs' copy stays untouched.
            bytes[200] ^= 0x55;
            File.WriteAllBytes(corrupt, bytes);
            Plug("SCRN0002", "REV4", "GERMAN", GameFile("Weltreise.gme"), corrupt);
            OpenPenScreen();
            // A REV4 pen shows the gen2 picture, where the REV7 pen above showed gen3.
            Assert.Equal("_penGen2Sprite", PlayerProgram.Find("PenShowcase/_showcaseImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(new[] { "Reise um die Welt", "Zahlen-Puzzle" }, Items("_penGridMono"));

            // check and delete corrupt files: the damaged one goes, a reinstall is offered
            Click("PenShowcase/_button");
            WaitShown("TwoButtonPopup/confirmButton");
            Click("TwoButtonPopup/confirmButton");
            WaitShown("PictureListPopup");
            Assert.False(File.Exists(OnPen("ZahlenPuzzle.gme")));
            Assert.True(File.Exists(OnPen("Weltreise.gme")));
            Assert.Equal(new[] { "Reise um die Welt" }, Items("_penGridMono"));
            Click("PictureListPopup/denyButton");

            // a pen without audio shows no audio tab
            Assert.False(Shown("_audiosTabButton"));

            // eject through the native bridge: the drive is unmounted, back to the download screen, the pen is gone
            Click("PenStateRegion/_ejectPenButton");
            WaitShown("OneButtonTogglePopup/_button");
            Assert.Equal("Eject pen complete", Text("OneButtonTogglePopup/_headlineTextMesh"));
            // The unmount is checked on the machine's drive list, not through the app.
            Assert.DoesNotContain(DriveInfo.GetDrives(), d => d.Name == Mount);
            WaitShown("_activeScreenContainer/DownloadScreen");
            Assert.False(Shown("BusyPopup"));
            Click("OneButtonTogglePopup/_button");
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Not connected", 30);
            Assert.Contains("NavigationBarButton/button  [button, not interactable]", PlayerProgram.Describe());

            // plugged again, the pen is back
            Plug("SCRN0002", "REV4", "GERMAN");
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Connected", 30);
        }

        [Fact]
        public void PenStartupUpdatesFirmwareByAskingOrAutomatically()
        {
            BootAndCloseWelcome();
            // an audio pen
            Plug("STRT0001", "REV5", "GERMAN", "--fw-version", "10");
            WaitShown("TwoButtonPopup/confirmButton", 30);
            Assert.Equal("Pen update firmware", Text("TwoButtonPopup/_headlineTextMesh"));
            Click("TwoButtonPopup/confirmButton");
            RunUntil(() => Shown("PopupCover/_activePopupContainer/Popup/_headlineTextMesh"), 30);
            Assert.Equal("Pen firmware update is complete", Text("Popup/_headlineTextMesh"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "stubs/Backend/data/files/firmware/REV5/Firmware2_GERMAN.upd")), File.ReadAllBytes(OnPen("Firmware2_GERMAN.upd")));
            Unplug();
            // Both conditions are awaited so that the next plug does not meet the previous
            // completion popup.
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Not connected" && !Shown("Popup/_headlineTextMesh"), 30);

            // with automatic firmware updates switched on in the settings, no question is asked
            Click("UserHubRegion/_settingsButton/button");
            WaitShown("_automaticFirmwareUpdatesToggle");
            Click("_automaticFirmwareUpdatesToggle");
            // The toggle is persisted at once, before the settings overlay closes.
            Assert.True(PersistenceManager.Instance.AutoUpdateFirmware);
            Click("SettingsOverlay/_closeButton");
            Plug("STRT0002", "REV4", "GERMAN", "--fw-version", "10");
            RunUntil(() => File.Exists(OnPen("Firmware2_GERMAN.upd")), 30);
            // No two-button popup means the update ran without a question.
            Assert.False(Shown("TwoButtonPopup"));
        }

        [Fact]
        public void PenStartupSwitchesThePenToTheAppLanguageAndInitializesANewPen()
        {
            BootAndCloseWelcome();
            // A French pen in the German app gets the three-button question; the second button
            // keeps the app's language.
            Plug("LANG0001", "REV4", "FRENCH");
            WaitShown("ThreeButtonPopup/_button2", 30);
            Assert.Equal("Use app language", Text("ThreeButtonPopup/_buttonTextMesh2"));
            Click("ThreeButtonPopup/_button2");
            RunUntil(() => Shown("PopupCover/_activePopupContainer/Popup/_headlineTextMesh"), 30);
            Assert.Equal("Pen language change completed", Text("Popup/_headlineTextMesh"));
            // the pen takes the German firmware (it switches over when unplugged)
            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "stubs/Backend/data/files/firmware/REV4/Firmware2_GERMAN.upd")), File.ReadAllBytes(OnPen("Firmware2_GERMAN.upd")));
            Unplug();
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Not connected" && !Shown("Popup/_headlineTextMesh"), 30);

            // "uninitialized" in the language slot plugs a pen with no language set.
            Plug("INIT0001", "REV5", "uninitialized", "--fw-version", "10");
            WaitShown("TwoButtonPopup/confirmButton", 30);
            Assert.Equal("Pen will be initialized", Text("TwoButtonPopup/_headlineTextMesh"));
            Click("TwoButtonPopup/confirmButton");
            RunUntil(() => Shown("PopupCover/_activePopupContainer/Popup/_headlineTextMesh"), 30);
            Assert.Equal("Pen initialization completed", Text("Popup/_headlineTextMesh"));
            // The language file must read exactly GERMAN with a CRLF ending.
            Assert.Equal("GERMAN\r\n", File.ReadAllText(OnPen("SupperLanguage.txt")));
            Assert.True(File.Exists(OnPen("Firmware2_GERMAN.upd")));
        }

        [Fact]
        public void NewPenOfOneOtherLanguageSwitchesTheAppToThatLanguage()
        {
            BootInFrench();
            // this generation runs German only
            Plug("SOLO0001", "REV6", "uninitialized", "--fw-version", "10");
            WaitShown("TwoButtonPopup/confirmButton", 30);
            // With the app in French, the pen's only language wins: the app asks to switch itself,
            // and afterwards its language is German.
            Assert.Equal("App must switch to pen language", Text("TwoButtonPopup/_headlineTextMesh"));
            Click("TwoButtonPopup/confirmButton");
            // Switching the app's language before initializing takes longer, hence the 60 seconds.
            RunUntil(() => Shown("PopupCover/_activePopupContainer/Popup/_headlineTextMesh"), 60);
            Assert.Equal("Pen initialization completed", Text("Popup/_headlineTextMesh"));
            Assert.Equal(Language.GERMAN, ManagerService.Instance.Language);
            Assert.Equal("GERMAN\r\n", File.ReadAllText(OnPen("SupperLanguage.txt")));
        }

        [Fact]
        public void AudioPenStartsUpShowsTheAudioScreenAndIsRegisteredToTheUser()
        {
            BootAndCloseWelcome();
            var mail = RegisterNewUser();
            Click("UserHubRegion/_loginButton/button");
            WaitShown("AccountWelcomeDisplay/_loginButton");
            Click("AccountWelcomeDisplay/_loginButton");
            Type("LoginDisplay/_emailInputField", mail);
            Type("LoginDisplay/_passwordInputField", BackendProcess.DefaultPassword);
            Click("LoginDisplay/_loginButton");
            // Login completes before the pen is plugged; at the end the backend must have answered
            // a POST to the pen endpoint with 200.
            RunUntil(() => TiptoiServices.CurrentUser.IsPresent);

            // the pen reports no language: the startup check completes without asking
            Plug("AUDI0001", "REV5", "GERMAN");
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Connected", 30);
            Assert.False(Shown("ThreeButtonPopup"));
            Click("NavigationBar/NavigationBarButton#3");
            WaitShown("_activeScreenContainer/AudioScreen");
            // Every audio in the loaded catalog must have a tile on the audio screen.
            foreach (var audio in ManagerService.Instance.Catalog.Get().Audios)
                Assert.Contains("/AudioScreen/", Tile(audio.Name));
            RunUntil(() => _fixture.Backend.Requests.Contains("POST /api/v2/pen -> 200"), 15);
        }

        [Fact]
        public void WifiPenIsGreetedWithThePromptOnce()
        {
            BootAndCloseWelcome();
            Plug("WIFI0001", "REV12", "GERMAN");
            WaitShown("WifiPenPromptOverlay", 30);
            // The flag is already false while the prompt is still shown, so plugging the same pen
            // again must not bring it back.
            Assert.False(PersistenceManager.Instance.ShowWifiPenPromptOverlay);
            Click("WifiPenPromptOverlay/_closeButton");
            Unplug();
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Not connected", 30);
            Plug("WIFI0001", "REV12", "GERMAN");
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Connected", 30);
            Assert.False(Shown("WifiPenPromptOverlay"));
        }

        [Fact]
        public void InstallInterruptedByUnpluggingShowsTheErrorAndCleansTheQueue()
        {
            BootAndCloseWelcome();
            Plug("UNPL0001", "REV4", "GERMAN");
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Connected", 30);
            Click("NavigationBar/NavigationBarButton#2");
            WaitShown("_activeScreenContainer/CatalogScreen");
            var tile = Tile("Reise um die Welt");
            Hover(tile + "/_mainButton");
            Click(tile + "/_subButton");
            // the game is downloading when the pen goes
            PenScript("unplug", "--mount", Mount, "--unwritable");
            WaitShown("OneButtonPopup/_button", 30);
            Assert.Equal("Error: pen connection", Text("OneButtonPopup/_headlineTextMesh"));
            var game = ManagerService.Instance.Catalog.Get().Products.First(p => p.Name == "Reise um die Welt");
            Assert.False(TiptoiServices.PenController.InstallQueueContains(game));
            Assert.False(Shown("DownloadQueueRegion/_currentItem/cancelButton"));
        }

        // ---------------------------------------------------------------- the app

        /// <summary>Boots on an empty data folder and closes the account welcome (and the prompts that follow it).</summary>
        private static void BootAndCloseWelcome()
        {
            // The account overlay must appear, but the tutorial prompt and the connect-pen popup
            // each get up to three seconds and are closed only if shown; the return value of
            // Engine.RunUntil is ignored, so their absence does not fail.
            Boot();
            WaitShown("AccountOverlay/_closeButton");
            Click("AccountOverlay/_closeButton");
            Engine.RunUntil(() => Shown("TutorialPromptOverlay/_closeButton"), 3);
            if (Shown("TutorialPromptOverlay/_closeButton")) Click("TutorialPromptOverlay/_closeButton");
            Engine.RunUntil(() => Shown("ConnectPenPopup/_button"), 3);
            if (Shown("ConnectPenPopup/_button")) Click("ConnectPenPopup/_button");
        }

        private static void OpenPenScreen()
        {
            // Waits for the header to read connected before clicking its button, since the pen
            // screen needs a pen.
            RunUntil(() => Text("PenStateRegion/_connectionTextMesh") == "Connected", 30);
            Click("PenStateRegion/_button");
            WaitShown("_activeScreenContainer/PenScreen");
        }

        private static void ClosePopups()
        {
            // Clicks whichever of the two one-button popups is shown; neither being shown is fine.
            foreach (var button in new[] { "OneButtonTogglePopup/_button", "OneButtonPopup/_button" })
                if (Shown(button)) Click(button);
        }

        /// <summary>A product downloaded earlier: its game file where the app keeps downloads.</summary>
        private static void Download(string productId)
        {
            // Takes the product's first game file; File.Copy throws if that file is already there.
            var gameFile = ManagerService.Instance.Catalog.Get().Products.First(p => p.Id == productId).GameFiles[0];
            Directory.CreateDirectory(Path.GetDirectoryName(gameFile.FilePath));
            File.Copy(GameFile(gameFile.FileName), gameFile.FilePath);
        }

        private static string LocalFile(string productId) => ManagerService.Instance.Catalog.Get().Products.First(p => p.Id == productId).GameFiles[0].FilePath;

        /// <summary>The product names shown in a grid of the products tab (pen or computer).</summary>
        private static string[] Items(string grid) => ItemPaths(grid).Select(p => Text(p + "/_productNameTextMesh")).ToArray();

        /// <summary>
        /// First throws when no item in the grid shows that name.
        /// </summary>
        private static string ItemPath(string grid, string name) => ItemPaths(grid).First(p => Text(p + "/_productNameTextMesh") == name);

        /// <summary>
        /// Each line's path is the text before the first double space; the lines kept are
        /// product-name meshes under the grid's used-items container, and the suffix is cut. For
        /// example, ".../_penGridMono/_usedItemsContainer/Item0/_productNameTextMesh  \"X\"" gives
        /// ".../_usedItemsContainer/Item0".
        /// </summary>
        private static string[] ItemPaths(string grid) => PlayerProgram.Describe().Split('\n')
            .Select(l => l.Split("  ")[0])
            .Where(p => p.Contains("InstalledProductsTab/" + grid + "/_usedItemsContainer/") && p.EndsWith("/_productNameTextMesh"))
            .Select(p => p.Substring(0, p.Length - "/_productNameTextMesh".Length)).ToArray();

        /// <summary>
        /// Reads the TextMeshPro text of the object found under that name.
        /// </summary>
        private static string Text(string name) => PlayerProgram.Find(name).GetComponent<TMPro.TMP_Text>().text;

        // ---------------------------------------------------------------- pen

        /// <summary>Plugs a pen with the current firmware (no update offered) unless the options say otherwise.</summary>
        private static void Plug(string serial, string generation, string language, params string[] items) =>
            PenScript("plug", new[] { "--mount", Mount, "--fw-version", "110", serial, generation, language }.Concat(items).ToArray());

        /// <summary>
        /// Uses the same fixed mount as Plug.
        /// </summary>
        private static void Unplug() => PenScript("unplug", "--mount", Mount);

        private static string OnPen(string path) => Path.Combine(Mount, path);

        private static string GameFile(string name) => Path.Combine(Root, "stubs/Backend/data/files/gme", name);

        public override void Dispose()
        {
            // A test may already have unplugged or ejected the pen, so the script's failure is
            // swallowed here.
            try { Unplug(); } catch (Exception) { }
            // The base class resets the engine and deletes the data folder while the lock is still
            // held.
            base.Dispose();
            // The lock goes last, so another run can plug only after this test has cleaned up.
            _machineLock.Dispose();
        }
    }
}
