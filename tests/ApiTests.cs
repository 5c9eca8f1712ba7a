/*
 * Drives each backend call the app makes through its own services and accessor, then checks the
 * returned objects, the app's stored state and the backend's request log. Run and Fails wrap each
 * callback-style call and return the value passed to ok or the exception passed to err. Start
 * builds the accessor with injected credentials and picks German, and the constructor calls it, so
 * every test starts configured. Restart quits, resets the engine and runs Start again on the same
 * data folder, which is how caching and stored logins are tested. Because the backend is shared by
 * the whole collection, tests register fresh users or compare request counts against a starting
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;
using Garroza.Tiptoi.UILayer;
using UnityEngine;
using Xunit;
using Language = Garroza.Tiptoi.Common.Language;

namespace Tests
{
    /// <summary>
    /// Each backend job through the app's own services (ManagerService, UserService, PenService), ApiAccessor and
    /// Communicator, run by the engine stand-in's frames against the backend stand-in. The ApiAccessor gets its
    /// client credentials as serialized values, as from its prefab; the test build's StreamingAssets/BuildConfig.txt
    /// selects the test backend, so only the testing pair matches the stand-in's client.
    /// </summary>
    [Collection(BackendCollection.Name)]
    public class ApiTests : EngineTest
    {
        /// <summary>
        /// Shared by every test in the collection, so users, pens and the request log carry over
        /// between tests.
        /// </summary>
        private readonly BackendFixture _fixture;

        public ApiTests(BackendFixture fixture)
        {
            _fixture = fixture;
            // Every test starts with a configured accessor and German selected. A test that needs
            // other credentials calls Engine.Reset and then Start again.
            Start();
        }

        /// <summary>
        /// Always the shared backend, even while Use points the app at another one. The short-lived
        /// test therefore counts requests on its own instance.
        /// </summary>
        private BackendProcess Backend => _fixture.Backend;

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void LoadConfig()
        {
            // With credentials that the stand-in does not know, the client is refused.
            Engine.Reset();
            // Reset comes first, so the accessor built here with the unknown secret serves the
            // call instead of the one the constructor built.
            Start(secret: "wrong-secret");
            var refused = Assert.IsType<HttpErrorException>(Fails<Config>((ok, err) => ManagerService.Instance.LoadConfig(ok, err)));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Status);
            // A refused load leaves no config behind.
            Assert.False(ManagerService.Instance.Config.IsPresent);

            Engine.Reset();
            Start();
            var config = Run<Config>((ok, err) => ManagerService.Instance.LoadConfig(ok, err));

            Assert.Equal("1.0.0", config.MinManagerVersion);
            Assert.Equal("1.0.0", config.Manager.Version);
            Assert.Equal(new DateTime(2025, 3, 1, 8, 0, 0, DateTimeKind.Utc), config.CatalogModifiedAt);
            // Every generation but REV11, whose firmware exists only in French and Dutch.
            Assert.Equal(11, config.Firmwares.Count);
            Assert.True(config.FindFirmware(Generation.REV2, 110).IsPresent);
            Assert.True(ManagerService.Instance.Config.IsPresent);
            // The de_DE segment comes from the German language that Start chose.
            Assert.Contains("GET /api/v2/config/de_DE/MAC -> 200", Backend.Requests);
        }

        [Fact]
        public void LoadCatalogAndReloadItFromTheCache()
        {
            // Taken as a baseline because other tests on the shared backend may already have
            // fetched the catalog.
            var before = Backend.CountRequests("GET /api/v2/catalog/de_DE");
            var catalog = Run<Catalog>((ok, err) => ManagerService.Instance.LoadCatalog(ok, err));

            Assert.Equal(new[] { "10001", "10002", "10003", "10004" }, catalog.Products.Select(p => p.Id));
            Assert.Equal(2, catalog.Audios.Count);
            Assert.Equal(5, catalog.MarketingTiles.Count);
            // Two products share Bauernhof.gme.
            Assert.Equal(3, catalog.GameFileClusters.Count);
            // The load made exactly one new catalog request.
            Assert.Equal(before + 1, Backend.CountRequests("GET /api/v2/catalog/de_DE"));

            // The data folder survives the restart, so the second load can be served from what the
            // app saved.
            Restart();
            var cached = Run<Catalog>((ok, err) => ManagerService.Instance.LoadCatalog(ok, err));

            Assert.Equal(catalog.Products.Select(p => p.Id), cached.Products.Select(p => p.Id));
            Assert.Equal(catalog.ModifiedAt, cached.ModifiedAt);
            Assert.NotNull(cached.GameFileClusters);
            // The config was loaded to compare the catalog's date; the catalog itself came from the cache.
            Assert.True(ManagerService.Instance.Config.IsPresent);
            // The count is unchanged from before the restart, so no second catalog request was
            // made.
            Assert.Equal(before + 1, Backend.CountRequests("GET /api/v2/catalog/de_DE"));
        }

        [Fact]
        public void LoadProductStockStatus()
        {
            var status = Run<ProductStockStatus>((ok, err) => ManagerService.Instance.LoadProductStockStatus("10002", ok, err));

            Assert.Equal("10002", status.ProductId);
            Assert.Equal(ProductAvailability.FEW_AVAILABLE, status.Availability);
            Assert.Equal("Nur noch wenige verfügbar", status.AvailabilityDescription);
            Assert.Equal("29.99 EUR", status.PriceDE.Get());
            Assert.Equal("30.99 EUR", status.PriceAT.Get());
            Assert.Equal("39.90 CHF", status.PriceCH.Get());

            // Prices the backend does not give come back as empty optionals rather than as an
            // error.
            var partly = Run<ProductStockStatus>((ok, err) => ManagerService.Instance.LoadProductStockStatus("10003", ok, err));
            Assert.Equal(ProductAvailability.UNAVAILABLE, partly.Availability);
            Assert.False(partly.PriceAT.IsPresent);
            Assert.False(partly.PriceCH.IsPresent);

            // A 404 from the backend reaches err as an HttpErrorException that carries the status.
            var unknown = Assert.IsType<HttpErrorException>(
                Fails<ProductStockStatus>((ok, err) => ManagerService.Instance.LoadProductStockStatus("99999", ok, err)));
            Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
        }

        [Fact]
        public void RegisterUser()
        {
            var mail = NewMail();
            var user = Run<User>((ok, err) => UserService.Instance.RegisterUser(Registration(mail), ok, err));

            Assert.False(string.IsNullOrEmpty(user.Id));
            Assert.Equal(mail, user.Mail);
            Assert.Equal("Anna", user.Name);
            Assert.Equal("Berg", user.Lastname);
            Assert.Empty(user.Pens);
            // Registering does not log the user in.
            Assert.False(UserService.Instance.CurrentUser.IsPresent);

            // Registering the same mail twice gives 409, and a value without a mail address gives
            // 400.
            var twice = Assert.IsType<HttpErrorException>(Fails<User>((ok, err) => UserService.Instance.RegisterUser(Registration(mail), ok, err)));
            Assert.Equal(HttpStatusCode.Conflict, twice.Status);
            var noMail = Assert.IsType<HttpErrorException>(Fails<User>((ok, err) => UserService.Instance.RegisterUser(Registration("no-mail"), ok, err)));
            Assert.Equal(HttpStatusCode.BadRequest, noMail.Status);
        }

        [Fact]
        public void LoginWithTheRightAndAWrongPassword()
        {
            var mail = RegisterNewUser();

            // A wrong password and an unknown user both give 400, and neither sets a current user
            // or the logged-in-before flag.
            var wrong = Assert.IsType<HttpErrorException>(Fails<User>((ok, err) => UserService.Instance.Login(mail, "wrong", ok, err)));
            Assert.Equal(HttpStatusCode.BadRequest, wrong.Status);
            var unknown = Assert.IsType<HttpErrorException>(Fails<User>((ok, err) => UserService.Instance.Login("nobody@example.org", "password", ok, err)));
            Assert.Equal(HttpStatusCode.BadRequest, unknown.Status);
            Assert.False(UserService.Instance.CurrentUser.IsPresent);
            Assert.False(UserService.Instance.HasLoggedInBefore);

            var user = Login(mail);

            Assert.Equal(mail, user.Mail);
            Assert.Same(user, UserService.Instance.CurrentUser.Get());
            Assert.True(UserService.Instance.HasLoggedInBefore);
            // The accessor's token belongs to the user who just logged in.
            Assert.Equal(user.Id, ApiAccessor.Instance.UserToken.Get().UserId);
        }

        [Fact]
        public void UserStaysLoggedInAcrossARestart()
        {
            var mail = RegisterNewUser();
            var user = Login(mail);

            // With remember left at its default of true, the flag and the session survive the
            // restart.
            Restart();
            Assert.True(UserService.Instance.RememberUser);
            var again = Run<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err));
            Assert.Equal(user.Id, again.Id);

            // Without "remember me" the session ends with the app.
            UserService.Instance.Logout();
            // Logging out first clears the remembered session, so only the login made here decides
            // what survives.
            Login(mail, remember: false);
            Restart();
            Assert.False(UserService.Instance.RememberUser);
            // With no session to resume, the load fails inside the app with
            // InvalidOperationException, not with an HTTP error.
            Assert.IsType<InvalidOperationException>(Fails<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err)));
        }

        [Fact]
        public void ExpiredAccessTokenIsRefreshed()
        {
            // A backend of its own whose access tokens last 2 s and refresh tokens 5 s.
            using var shortLived = new BackendProcess(new Dictionary<string, string> { ["BACKEND_ACCESS_TTL"] = "2", ["BACKEND_REFRESH_TTL"] = "5" });
            // The using declarations dispose in reverse order, so BACKEND_URL points back at the
            // shared backend before this process is killed.
            using var pointed = _fixture.Use(shortLived);
            var mail = RegisterNewUser();
            var user = Login(mail);
            var first = ApiAccessor.Instance.UserToken.Get();

            // 1.5 s of engine time is already enough for a token that lasts 2 s to report itself
            // expired.
            Engine.RunFor(1.5f);
            Assert.True(first.IsExpired);
            var again = Run<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err));

            Assert.Equal(user.Id, again.Id);
            var refreshed = ApiAccessor.Instance.UserToken.Get();
            Assert.NotEqual(first.AccessToken, refreshed.AccessToken);
            Assert.False(refreshed.IsExpired);
            // The refreshed token is written to DataService as well, so it would also be the one
            // used after a restart.
            Assert.Equal(refreshed.AccessToken, DataService.Instance.UserToken.Get().AccessToken);
            // The count is exact because this backend serves only this test.
            Assert.Equal(2, shortLived.CountRequests("GET /api/v2/user/" + user.Id));

            // Once the refresh token has run out too, the user has to log in again.
            Engine.RunFor(4.5f);
            // 6 s have now passed in total, beyond the 5 s lifetime of the refresh token.
            Assert.True(refreshed.IsRefreshExpired);
            Assert.IsType<RefreshTokenExpiredException>(Fails<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err)));
        }

        [Fact]
        public void Logout()
        {
            Login(RegisterNewUser());

            // Logout clears the user, the accessor's token and the stored token. The restart below
            // shows that nothing comes back, while the logged-in-before flag stays set.
            UserService.Instance.Logout();

            Assert.False(UserService.Instance.CurrentUser.IsPresent);
            Assert.False(ApiAccessor.Instance.UserToken.IsPresent);
            Assert.False(DataService.Instance.UserToken.HasValue);
            Assert.IsType<InvalidOperationException>(Fails<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err)));
            Restart();
            Assert.IsType<InvalidOperationException>(Fails<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err)));
            Assert.True(UserService.Instance.HasLoggedInBefore);
        }

        [Fact]
        public void LoadCurrentUser()
        {
            // Before any login there is no session, so the load fails inside the app.
            Assert.IsType<InvalidOperationException>(Fails<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err)));
            var mail = RegisterNewUser();
            var loggedIn = Login(mail);

            var user = Run<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err));

            // Each load builds a new User object and makes it the current user, replacing the one
            // that the login returned.
            Assert.NotSame(loggedIn, user);
            Assert.Same(user, UserService.Instance.CurrentUser.Get());
            Assert.Equal(loggedIn.Id, user.Id);
            Assert.Equal(mail, user.Mail);
            Assert.Equal(mail, user.Username);
            Assert.Equal("Anna", user.Name);
            Assert.Equal("Berg", user.Lastname);
            Assert.Equal("f", user.Gender);
            Assert.Empty(user.Pens);
        }

        [Fact]
        public void NewsletterOnAndOff()
        {
            // The newsletter calls also need a logged-in user.
            Assert.IsType<InvalidOperationException>(Fails<object>((ok, err) => UserService.Instance.RegisterForNewsletter(ok, err)));
            var mail = RegisterNewUser();
            Login(mail);

            Run<object>((ok, err) => UserService.Instance.RegisterForNewsletter(ok, err));
            // Checked in the backend's own users.json rather than through the app. The locale
            // again comes from German.
            Assert.True(StoredUser(mail).GetProperty("newsletter").GetBoolean());
            Assert.Equal("de_DE", StoredUser(mail).GetProperty("newsletterLocale").GetString());

            Run<object>((ok, err) => UserService.Instance.UnregisterFromNewsletter(ok, err));
            Assert.False(StoredUser(mail).GetProperty("newsletter").GetBoolean());
        }

        [Fact]
        public void PasswordReset()
        {
            var mail = RegisterNewUser();

            // Starting a reset does not change the password, since the default one still logs in
            // afterwards.
            Run<object>((ok, err) => UserService.Instance.InitiatePasswordReset(mail, ok, err));
            Assert.Contains($"POST /api/v2/user/{mail}/password-reset -> 200", Backend.Requests);
            Login(mail, BackendProcess.DefaultPassword);

            var unknown = Assert.IsType<HttpErrorException>(
                Fails<object>((ok, err) => UserService.Instance.InitiatePasswordReset("nobody@example.org", ok, err)));
            // An unknown mail reaches the app as 502, not as 404.
            Assert.Equal(HttpStatusCode.BadGateway, unknown.Status);
        }

        [Fact]
        public void PenRegistrationOwnershipAndKeyFile()
        {
            var owner = Login(RegisterNewUser());
            // "A" plus seven upper-case hex digits gives a fresh serial each run, so the shared
            // backend has never seen it registered.
            var serial = "A" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
            var mount = "/mnt/api-test-" + serial.ToLowerInvariant();
            // Plugs in a pen with this serial as REV4 / GERMAN at the mount folder. The finally
            // block unplugs it and deletes the folder.
            PenScript("plug", "--mount", mount, serial, "REV4", "GERMAN");
            try
            {
                // The app's order: the catalog is there before the pen search starts.
                Run<Catalog>((ok, err) => ManagerService.Instance.LoadCatalog(ok, err));
                // The update manager is set up by hand, in this order, before the connection
                // checks start.
                var updates = new GameObject("UpdateManager").AddComponent<UpdateManager>();
                updates.Wake();
                updates.DeclareAsSingleton();
                updates.IsEnabled = true;
                PenService.Instance.StartConnectionChecks();
                // Waits up to 30 s for the pen search to find the plugged pen.
                RunUntil(() => PenConnection.CurrentPen.IsPresent, 30);
                Assert.Equal(serial, PenConnection.CurrentPen.Get().SerialNumber);

                Assert.Equal(PenRegistrationStatus.UNREGISTERED, Status());
                var registration = Run<PenRegistration>((ok, err) => PenService.Instance.Register(ok, err));
                Assert.Equal(serial, registration.SerialNumber);
                Assert.Equal(owner.Id, registration.UserId);
                Assert.Equal(PenRegistrationStatus.SELF, Status());
                // Registering a pen that is already registered gives 409.
                var again = Assert.IsType<HttpErrorException>(Fails<PenRegistration>((ok, err) => PenService.Instance.Register(ok, err)));
                Assert.Equal(HttpStatusCode.Conflict, again.Status);

                // The key file is made for the pen's owner only, and the app writes it to the pen.
                var key = Run<byte[]>((ok, err) => ApiAccessor.Instance.GetPenKeyFile(serial, ok, err));
                Assert.Equal("KEY1", Encoding.ASCII.GetString(key, 0, 4));
                // A 36-byte file that begins with the ASCII marker "KEY1".
                Assert.Equal(36, key.Length);
                Run<string>((ok, err) => UsbPenAccessor.Instance.WriteKeyFile(key, ok, err));
                // The app wrote the exact bytes to system/.tiptoi.key on the pen's mount.
                Assert.Equal(key, File.ReadAllBytes(Path.Combine(mount, "system", ".tiptoi.key")));

                // Released by its owner: free.
                Run<PenRegistrationSkeleton>((ok, err) => ApiAccessor.Instance.UpdatePenUser(serial, "", ok, err));
                Assert.Equal(PenRegistrationStatus.FREE, Status());

                // Another user: the pen is foreign until taken over, and its key file is not theirs until then.
                Run<PenRegistrationSkeleton>((ok, err) => ApiAccessor.Instance.UpdatePenUser(serial, owner.Id, ok, err));
                var other = Login(RegisterNewUser());
                Assert.Equal(PenRegistrationStatus.FOREIGN, Status());
                var notTheirs = Assert.IsType<HttpErrorException>(Fails<byte[]>((ok, err) => ApiAccessor.Instance.GetPenKeyFile(serial, ok, err)));
                Assert.Equal(HttpStatusCode.Forbidden, notTheirs.Status);

                var taken = Run<PenRegistration>((ok, err) => PenService.Instance.TakeOwnership(ok, err));
                Assert.Equal(other.Id, taken.UserId);
                Assert.Equal(PenRegistrationStatus.SELF, Status());
                // Taking ownership removes the old key file from the pen.
                Assert.False(File.Exists(Path.Combine(mount, "system", ".tiptoi.key")));
                Assert.Equal("KEY1", Encoding.ASCII.GetString(Run<byte[]>((ok, err) => ApiAccessor.Instance.GetPenKeyFile(serial, ok, err)), 0, 4));
                Assert.Contains(serial, Run<User>((ok, err) => UserService.Instance.LoadCurrentUser(ok, err)).Pens.Select(p => p.SerialNumber));
            }
            finally
            {
                // Waits up to 10 s for the drive search to stop before the mount is unplugged and
                // removed.
                PenService.Instance.StopConnectionChecks();
                Engine.RunUntil(() => !PenAllDrivesInspector.IsSearching, 10);
                PenScript("unplug", "--mount", mount);
                // Not recursive, so this throws if unplugging left anything in the folder.
                Directory.Delete(mount);
            }
        }

        [Fact]
        public void LoadLicencesIsRefused()
        {
            // Licences also need a logged-in user.
            Assert.IsType<InvalidOperationException>(
                Fails<List<AudioContentLicense>>((ok, err) => UserService.Instance.LoadLicenses(ok, err)));
            var user = Login(RegisterNewUser());

            // The stand-in's licence server has none for anyone, and refuses to bind one.
            Assert.Empty(Run<List<AudioContentLicense>>((ok, err) => UserService.Instance.LoadLicenses(ok, err)));
            Assert.Contains($"GET /api/v2/user/{user.Id}/audio-content-licenses -> 200", Backend.Requests);
            var bind = Assert.IsType<HttpErrorException>(
                Fails<AudioContentLicenseSkeleton>((ok, err) => ApiAccessor.Instance.UpdateAssignedPen("1", "PEN1", ok, err)));
            // Binding a licence to a pen is refused with 403.
            Assert.Equal(HttpStatusCode.Forbidden, bind.Status);
        }

        [Fact]
        public void PreloadPreviewImages()
        {
            // Preloading without a loaded catalog fails inside the app.
            Assert.IsType<InvalidOperationException>(Fails<object>((ok, err) => ManagerService.Instance.PreloadPreviewImages(ok, err)));
            var catalog = Run<Catalog>((ok, err) => ManagerService.Instance.LoadCatalog(ok, err));
            // Collects the pictures of every product and every audio item. Before the preload,
            // none of them is local.
            var pictures = catalog.Products.SelectMany(p => p.Pictures).Concat(catalog.Audios.SelectMany(a => a.Pictures)).ToList();
            Assert.All(pictures, p => Assert.False(p.IsLocal));

            Run<object>((ok, err) => ManagerService.Instance.PreloadPreviewImages(ok, err));

            Assert.Equal(13, pictures.Count);
            Assert.All(pictures, p =>
            {
                Assert.True(p.IsLocal, p.ImagePath);
                // Images are stored under DataPath/images/GERMAN/<dimension>.
                Assert.StartsWith(Path.Combine(DataPath, "images", "GERMAN", p.Dimension), p.ImagePath);
                // Each saved file begins with the PNG signature bytes.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(p.ImagePath).Take(4));
            });
        }

        [Fact]
        public void DownloadGameFileAndFirmware()
        {
            var config = Run<Config>((ok, err) => ManagerService.Instance.LoadConfig(ok, err));
            var catalog = Run<Catalog>((ok, err) => ManagerService.Instance.LoadCatalog(ok, err));
            var product = catalog.Products.First(p => p.Id == "10001");

            // The call returns the same product instance, which it updates in place.
            Assert.Same(product, Run<Product>((ok, err) => ManagerService.Instance.DownloadProduct(product, ok, err)));

            var gme = product.GameFiles.Single();
            Assert.True(gme.IsLocal);
            // The game file is stored under game_files/GERMAN/<id>/<folder>/<name> below DataPath.
            Assert.Equal(Path.Combine(DataPath, "game_files", "GERMAN", "1001", "20240801", "Bauernhof.gme"), gme.FilePath);
            var bytes = File.ReadAllBytes(gme.FilePath);
            // Sums all bytes except the last four as an int, wrapping on overflow. For example,
            // bytes 1, 2 and 255 add up to 258.
            var sum = bytes.Take(bytes.Length - 4).Aggregate(0, (s, b) => unchecked(s + b));
            Assert.Equal(sum, BitConverter.ToInt32(bytes, bytes.Length - 4));
            // The int at byte offset 20 matches the 1001 folder in the path.
            Assert.Equal(1001, BitConverter.ToInt32(bytes, 20));

            var firmware = config.FindFirmware(Generation.REV5, 110).Get();
            var path = Run<string>((ok, err) => firmware.GetOrLoadFile(ok, err));

            Assert.Equal(firmware.FilePath, path);
            var firmwareSum = File.ReadAllBytes(path).Aggregate(0, (s, b) => unchecked(s + b));
            // The firmware checksum is the byte sum written as eight upper-case hex digits. For
            // example, a sum of 300 gives "0000012C".
            Assert.Equal(firmware.Checksum, firmwareSum.ToString("X8"));

            var missing = Assert.IsType<HttpErrorException>(Fails<string>((ok, err) =>
                Downloader.Instance.DownloadAndSave(Backend.Url + "/files/gme/none.gme", DataPath + "/x/", "none.gme", ok, err)));
            Assert.Equal(HttpStatusCode.NotFound, missing.Status);
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>
        /// The app's start as far as these jobs need it: the ApiAccessor from its prefab (inactive while the
        /// engine sets its serialized fields, then activated so Awake reads them), then the language chosen.
        /// </summary>
        private static void Start(string secret = BackendProcess.ClientSecret)
        {
            // Kept inactive so that Awake does not run before the reflected fields below are set.
            var prefab = new GameObject(nameof(ApiAccessor));
            prefab.SetActive(false);
            var accessor = prefab.AddComponent<ApiAccessor>();
            foreach (var (field, value) in new[]
                     {
                         ("_clientIdTesting", BackendProcess.ClientId), ("_clientSecretTesting", secret),
                         ("_clientIdProduction", "production-client"), ("_clientSecretProdution", "production-secret"),
                     })
                typeof(ApiAccessor).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(accessor, value);
            prefab.SetActive(true);
            // German gives the de_DE request paths and the GERMAN storage folders that the tests
            // check.
            ManagerService.Instance.Language = Language.GERMAN;
        }

        /// <summary>Quits the app (it saves what it keeps) and starts it again on the same data folder.</summary>
        private static void Restart()
        {
            // Quitting lets the app save its state, and Reset then drops the running objects
            // before Start builds them again.
            Application.Quit();
            Engine.Reset();
            Start();
        }

        /// <summary>
        /// By default the user logs in with the backend's default password and with remember on.
        /// </summary>
        private static User Login(string mail, string password = BackendProcess.DefaultPassword, bool remember = true) =>
            Run<User>((ok, err) => UserService.Instance.Login(mail, password, ok, err, null, remember));

        private static PenRegistrationStatus Status() =>
            Run<PenRegistrationStatus>((ok, err) => PenService.Instance.CheckRegistrationStatus(ok, err));

        /// <summary>The stand-in's stored record of a user (users.json in its store folder).</summary>
        private JsonElement StoredUser(string mail)
        {
            using var users = JsonDocument.Parse(File.ReadAllText(Path.Combine(Backend.Store, "users.json")));
            // Clone keeps the element usable after the document is disposed. Single throws if the
            // mail has no record or more than one.
            return users.RootElement.EnumerateArray().Single(u => u.GetProperty("mail").GetString() == mail).Clone();
        }
    }
}
