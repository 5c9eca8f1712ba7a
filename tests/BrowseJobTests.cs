using System;
using System.IO;
using System.Linq;
using Xunit;
using PlayerProgram = Player.Program;

namespace Tests
{
    /// <summary>
    /// Browsing, searching and installing, driven through the player as a person does: the navigation bar, the
    /// download screen (search, category filter, marketing tiles), the catalog (sort, age, category, detail
    /// overlay) and installs onto a pen stand-in or, with no pen, onto the computer.
    /// </summary>
    public class BrowseJobTests : PlayerTest
    {
        private const string Search = "DownloadScreen/_searchbarRegion/DropdownSearchbar";
        private const string CatalogSearch = "CatalogScreen/_searchbarContainer/DropdownSearchbar";
        private const string Install = "ProductDetailOverlay/_installButton/_installProductButton";

        private static string Screen => PlayerProgram.Describe();

        /// <summary>The navigation bar's buttons in order: Download, Catalog, (Audio,) Pen, Help.</summary>
        private static void Navigate(int button) => Click("NavigationBar/NavigationBarButton#" + button);

        /// <summary>The texts shown under a part of the screen, in the order show lists them.</summary>
        private static string[] TextsUnder(string part) => Screen.Split('\n')
            .Where(l => l.Contains("/" + part + "/") && l.Contains("  \"")).Select(l => l.Substring(l.IndexOf("  \"") + 3).TrimEnd('"')).ToArray();

        /// <summary>Clicks the tile that shows the text: its main button, beside the text.</summary>
        private static void ClickTile(string text) => Click(Tile(text) + "/_mainButton");

        /// <summary>Runs frames until the condition holds; on a timeout the failure shows the screen.</summary>
        private static void Until(Func<bool> condition, float seconds = 15)
        {
            if (!UnityEngine.Engine.RunUntil(condition, seconds)) Assert.Fail("timed out; the screen:\n" + Screen);
        }

        /// <summary>Starts the app and closes the welcome chain (account, tutorial prompt, connect-pen reminder) as a person does.</summary>
        private static void BootAndCloseWelcome(bool penPlugged = false)
        {
            Boot();
            // each overlay plays its way in before a person closes it, and out before the screen takes input again
            Until(() => Shown("AccountOverlay/_closeButton"));
            Pause();
            Click("AccountOverlay/_closeButton");
            Until(() => Shown("TutorialPromptOverlay/_closeButton"));
            Pause();
            Click("TutorialPromptOverlay/_closeButton");
            // the connect-pen reminder comes once a run of the app's classes
            if (!penPlugged && UnityEngine.Engine.RunUntil(() => Shown("ConnectPenPopup/_button"), 3)) Click("ConnectPenPopup/_button");
            Pause();
        }

        private static void Pause(float seconds = 1) => UnityEngine.Engine.RunUntil(() => false, seconds);

        /// <summary>Opens the detail overlay of the catalog's tile that shows the title and clicks its install button.</summary>
        private static void InstallFromCatalogDetail(string title)
        {
            Navigate(2);
            Until(() => Shown("_activeScreenContainer/CatalogScreen"));
            ClickTile(title);
            Until(() => Shown(Install));
            Pause();
            Click(Install);
        }

        /// <summary>Runs the job (given the pen's folder) with a REV4 pen plugged and the app started; the pen goes after.</summary>
        private static void WithPen(string serial, Action<string> job, params string[] games)
        {
            using var machineLock = TakeMachineLock();
            var mount = "/mnt/browse-pen-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            PenScript("plug", new[] { "--mount", mount, "--fw-version", "110", serial, "REV4", "GERMAN" }.Concat(games).ToArray());
            try
            {
                BootAndCloseWelcome(penPlugged: true);
                Until(() => Screen.Contains("PenStateRegion/_connectionTextMesh  \"Connected\""), 20);
                job(mount);
            }
            finally
            {
                PenScript("unplug", "--mount", mount);
                Directory.Delete(mount);
            }
        }

        [Fact]
        public void NavigationBarOpensTheScreensAndTheSettingsOverlay()
        {
            using var machineLock = TakeMachineLock();
            BootAndCloseWelcome();
            Navigate(2);
            Until(() => Shown("_activeScreenContainer/CatalogScreen"));
            Navigate(4);
            Until(() => Shown("_activeScreenContainer/HelpScreen"));
            Assert.False(Shown("_activeScreenContainer/CatalogScreen"));
            Assert.Contains("\"Wi-Fi pen help\"", Screen);
            // the pen screen needs a pen
            Assert.Contains("NavigationBarButton/button  [button, not interactable]", Screen);
            Navigate(1);
            Until(() => Shown("_activeScreenContainer/DownloadScreen"));
            Click("UserHubRegion/_settingsButton");
            Until(() => Shown("SettingsOverlay/_closeButton"));
            Assert.Contains("\"Update firmware automatically\"", Screen);
        }

        [Fact]
        public void DownloadScreenSuggestsSearchesFiltersAndClears()
        {
            BootAndCloseWelcome();
            Type(Search + "/_inputField", "Bauer");
            Until(() => TextsUnder("_itemsContainer").Contains("Entdecke den Bauernhof"));
            Assert.Contains("Starter-Set Bauernhof", TextsUnder("_itemsContainer"));

            Click(Search + "/_fullSearchButton");
            Until(() => Screen.Contains("\"2 results for \"Bauer\"\""));
            Assert.Equal(new[] { "Entdecke den Bauernhof", "Starter-Set Bauernhof" }, TextsUnder("SearchResultGrid").Skip(1).OrderBy(t => t));
            // categories without a result can't be picked
            Assert.Contains("CategoryFilterBar/_scrollContentRect/Puzzles/button  [button, not interactable]", Screen);

            Click("CategoryFilterBar/_scrollContentRect/Startersets");
            Until(() => TextsUnder("SearchResultGrid").Skip(1).SequenceEqual(new[] { "Starter-Set Bauernhof" }));

            Click(Search + "/_resetButton");
            Until(() => Screen.Contains(Search + "/_inputField  input=\"\""));
        }

        [Fact]
        public void MarketingTilesOpenTheProductTheCatalogPresetAndTheTutorial()
        {
            BootAndCloseWelcome();
            Click("MarketingGridItem/_mainButton#1");
            Until(() => Shown("ProductDetailOverlay/_productNameTextMesh"));
            Assert.Equal("Zahlen-Puzzle", TextsUnder("ProductDetailOverlay").First(t => t == "Zahlen-Puzzle"));
            Click("ProductDetailOverlay/_closeButton");
            Until(() => !Shown("ProductDetailOverlay/_closeButton"));

            // manager://catalog?query=Bauernhof&sort=az
            Click("MarketingGridItem/_mainButton#2");
            Until(() => Shown("_activeScreenContainer/CatalogScreen"));
            Assert.Contains(CatalogSearch + "/_inputField  input=\"Bauernhof\"", Screen);
            Assert.Contains("CatalogSortDropdown/currentStateTextMesh  \"A-Z\"", Screen);
            Assert.DoesNotContain("Zahlen-Puzzle", TextsUnder("ProductPanel"));

            Navigate(1);
            Until(() => Shown("_activeScreenContainer/DownloadScreen"));
            Click("MarketingGridItem/_mainButton#3");
            Until(() => Shown("TutorialOverlay/_nextButton"));
        }

        [Fact]
        public void CatalogSortsFiltersSearchesAndShowsTheProductDetail()
        {
            BootAndCloseWelcome();
            Navigate(2);
            Until(() => Shown("_activeScreenContainer/CatalogScreen"));
            Assert.Equal("Zahlen-Puzzle", TextsUnder("ProductPanel").First());

            Click("CatalogSortDropdown/expandButton");
            Until(() => Shown("CatalogSortDropdown/dropdownRectMono/_itemsContainer/Item"));
            Click("CatalogSortDropdown/dropdownRectMono/_itemsContainer/Item#2");
            Until(() => TextsUnder("ProductPanel").SequenceEqual(new[] { "Entdecke den Bauernhof", "Reise um die Welt", "Starter-Set Bauernhof", "Zahlen-Puzzle" }));

            Click("AgeDropdown/expandButton");
            Until(() => Shown("AgeDropdown/dropdownRectMono/_itemsContainer/Item"));
            Click("AgeDropdown/dropdownRectMono/_itemsContainer/Item#2");
            Until(() => TextsUnder("ProductPanel").SequenceEqual(new[] { "Zahlen-Puzzle" }));
            Assert.Contains("AgeDropdown/currentStateTextMesh  \"Age 3\"", Screen);
            Pause();
            Click("AgeDropdown/expandButton");
            Until(() => Shown("AgeDropdown/dropdownRectMono/_itemsContainer/Item"));
            Click("AgeDropdown/dropdownRectMono/_itemsContainer/Item#1");

            Click("CategoryFilterbar/_scrollContentRect/Spiele");
            Until(() => TextsUnder("ProductPanel").SequenceEqual(new[] { "Reise um die Welt" }));

            ClickTile("Reise um die Welt");
            Until(() => Shown("ProductDetailOverlay/_productDescriptionTextMesh"));
            Until(() => Shown("_shopFrame/_priceTextMesh"));
            var detail = TextsUnder("ProductDetailOverlay");
            Assert.Contains("Länder, Sprachen und Rätsel: mit dem Stift um die Welt.", detail);
            Assert.Contains("Spiele", detail);
            Assert.Contains("6-10 years", detail);
            Assert.Contains("In stock", detail);
            Assert.Contains(detail, t => t.StartsWith("29,99 € (D)"));
            Assert.Contains(Install, Screen);
        }

        [Fact]
        public void InstallFromTheDetailOverlayCopiesTheGameToThePen()
        {
            WithPen("BROWSE01", mount =>
            {
                InstallFromCatalogDetail("Reise um die Welt");
                // the download queue shows the item, then the game is on the pen
                Until(() => Shown("DownloadQueueRegion/_currentItem/cancelButton") || File.Exists(Path.Combine(mount, "Weltreise.gme")));
                Until(() => File.Exists(Path.Combine(mount, "Weltreise.gme")), 30);
                Until(() => Shown("OneButtonTogglePopup/_button"));
                Assert.Contains("\"Installations completed\"", Screen);
                Click("OneButtonTogglePopup/_button");
                Click("ProductDetailOverlay/_closeButton");

                Navigate(3);
                Until(() => Shown("_activeScreenContainer/PenScreen"));
                Until(() => TextsUnder("_penGridMono").Contains("Reise um die Welt"));
            });
        }

        [Fact]
        public void InstallFromAMarketingTileASearchResultAndACatalogTileCopiesTheGamesToThePen()
        {
            WithPen("BROWSE03", mount =>
            {
                // a tile's download button shows while the pointer is over the tile
                void InstallFrom(string tile, string game, string nth = "")
                {
                    Hover(tile + "/_mainButton" + nth);
                    Click(tile + "/_subButton");
                    Until(() => File.Exists(Path.Combine(mount, game)), 30);
                    Until(() => Shown("OneButtonTogglePopup/_button"));
                    Click("OneButtonTogglePopup/_button");
                }
                InstallFrom("MarketingGridItem", "ZahlenPuzzle.gme", "#1");

                Type(Search + "/_inputField", "Welt");
                Click(Search + "/_fullSearchButton");
                Until(() => Shown("SearchResultGrid/_liquidGridMono/_scrollRect/Content/ProductItem0"));
                InstallFrom(Tile("Reise um die Welt"), "Weltreise.gme");

                Navigate(2);
                Until(() => Screen.Contains("\"Entdecke den Bauernhof\""));
                InstallFrom(Tile("Entdecke den Bauernhof"), "Bauernhof.gme");
            });
        }

        [Fact]
        public void OutdatedGamesOnThePenAreOfferedAndUpdatedAQueuedOneCancelledAndTheQueueEmptied()
        {
            // the catalog's games with an older version (bytes 82-89) and their checksums made anew
            string Outdated(string name)
            {
                var game = File.ReadAllBytes(Path.Combine(Root, "stubs/Backend/data/files/gme", name));
                System.Text.Encoding.ASCII.GetBytes("20230101").CopyTo(game, 82);
                BitConverter.GetBytes(game.Take(game.Length - 4).Sum(b => (int)b)).CopyTo(game, game.Length - 4);
                File.WriteAllBytes(Path.Combine(DataPath, name), game);
                return Path.Combine(DataPath, name);
            }
            string VersionOf(string file) => System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 82, 8);

            WithPen("BROWSE02", mount =>
            {
                Click("PenStateRegion/_button");
                Until(() => Shown("PictureListTogglePopup/confirmButton"));
                Assert.Contains("\"Update pen products\"", Screen);
                // all are queued at once: the first downloads, the second waits and is cancelled, the third follows
                Click("PictureListTogglePopup/confirmButton");
                Click("_usedItemsContainer/QueueItem0/cancelButton");
                Until(() => Shown("OneButtonTogglePopup/_button"), 30);
                var versions = new[] { "Weltreise.gme", "Bauernhof.gme", "ZahlenPuzzle.gme" }.Select(n => VersionOf(Path.Combine(mount, n))).ToList();
                Assert.Equal(1, versions.Count(v => v == "20230101"));
                Assert.True(versions.Contains("20240915") || versions.Contains("20240801"));
                // the header's queue is empty again
                Until(() => !Screen.Contains("cancelButton"));
            }, Outdated("Weltreise.gme"), Outdated("Bauernhof.gme"), Outdated("ZahlenPuzzle.gme"));
        }

        [Fact]
        public void NothingFoundAndNoPenShowWhatTheCodeSays()
        {
            // no one else's pen may be plugged meanwhile
            using var machineLock = TakeMachineLock();
            BootAndCloseWelcome();
            Type(Search + "/_inputField", "xyzzy");
            Click(Search + "/_fullSearchButton");
            Until(() => Screen.Contains("\"0 results for \"xyzzy\"\""));
            Assert.Empty(TextsUnder("SearchResultGrid").Skip(1));

            // with no pen, an install downloads to the computer and says so
            InstallFromCatalogDetail("Zahlen-Puzzle");
            Until(() => Shown("PCDownloadPopup/_button"));
            var file = Path.Combine(DataPath, "game_files", "GERMAN", "1003", "20250110", "ZahlenPuzzle.gme");
            Until(() => File.Exists(file), 30);
            Until(() => TextsUnder("ProductDetailOverlay").Contains("Downloaded"));
        }
    }
}
