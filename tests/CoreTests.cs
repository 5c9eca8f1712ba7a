/*
 * Unit tests on the app's core services, each on a freshly reset engine with its own
 * persistent-data folder from EngineTest. They cover settings that survive an engine reset, token
 * expiry computed from hand-built JWT lifetimes, and a pen log's write and read round trip. They
 * also cover lenient JSON parsing into skeleton types, the downloader's success and error
 * callbacks, and zip unpacking. Nothing leaves the test's temporary folder except the environment
 * variables it sets.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;
using TiptoiLib.Common;
using TiptoiLibTest.BuiltIn.PenLog;
using UnityEngine;
using Xunit;
using Language = Garroza.Tiptoi.Common.Language;

namespace Tests
{
    public class CoreTests : EngineTest
    {
        /// <summary>
        /// Builds a three-part token: base64 of a fixed header, base64 of a payload with user_name
        /// and exp in Unix seconds, and a literal third part; the '=' padding is trimmed because
        /// JWT segments carry none.
        /// </summary>
        private static string Jwt(string user, DateTimeOffset expires)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=');
            return Part("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." +
                   Part($"{{\"user_name\":\"{user}\",\"exp\":{expires.ToUnixTimeSeconds()}}}") + ".sig";
        }

        /// <summary>
        /// The access token's exp is now plus expiresIn, and expires_in repeats that lifetime,
        /// while the refresh token's exp is refreshExpires. For example, Token(3600, now - 1
        /// minute) gives a live access token with an already expired refresh token.
        /// </summary>
        private static UserToken Token(int expiresIn, DateTimeOffset refreshExpires) =>
            JsonSerializableFactory<UserToken>.FromJson(
                $"{{\"access_token\":\"{Jwt("anna@example.org", DateTimeOffset.UtcNow.AddSeconds(expiresIn))}\"," +
                $"\"refresh_token\":\"{Jwt("anna@example.org", refreshExpires)}\",\"expires_in\":{expiresIn}}}");

        [Fact]
        public void DataServiceKeepsTokenAndLanguageAcrossARestart()
        {
            var dataService = DataService.Instance;
            dataService.Language.SetAndSave(Language.FRENCH);
            dataService.UserToken.SetAndSave(Token(3600, DateTimeOffset.UtcNow.AddDays(1)));

            // Resetting the engine drops the singleton, so DataService.Instance builds a new
            // object that must load what SetAndSave wrote; NotSame proves it is not the cached
            // one.
            Engine.Reset();
            var restarted = DataService.Instance;

            Assert.NotSame(dataService, restarted);
            Assert.Equal(Language.FRENCH, restarted.Language.Get());
            Assert.Equal("anna@example.org", restarted.UserToken.Get().UserId);
            Assert.False(restarted.UserToken.Get().IsExpired);
        }

        [Fact]
        public void UserTokenExpiresWithItsLifetimeAndRefreshToken()
        {
            // Expiry of the access token and of the refresh token are checked apart: a zero
            // lifetime is expired though refresh is a day away, and a one-hour token with a past
            // refresh exp is live but refresh-expired.
            Assert.True(Token(0, DateTimeOffset.UtcNow.AddDays(1)).IsExpired);
            var token = Token(3600, DateTimeOffset.UtcNow.AddMinutes(-1));
            Assert.False(token.IsExpired);
            Assert.True(token.IsRefreshExpired);
        }

        [Fact]
        public void PenLogWrittenByTheWriterIsReadBack()
        {
            var dataPath = Path.Combine(DataPath, "assets");
            // The variable is set before PenLogFiles is constructed, and the folder of Rev11Path
            // is created by hand before the writer runs.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
            var files = new PenLogFiles();
            Directory.CreateDirectory(Path.GetDirectoryName(files.Rev11Path));
            var written = new PenLogFile("3LN123", 123, true, PenLogFile.MCU3203L, Language.DUTCH, Generation.REV11, "AB12CD34");

            PenLogFileWriter.WriteTo(written, files.Rev11Path);
            var read = PenLogFileReader.ReadFrom(files.Rev11Path);

            Assert.Equal("AB12CD34", read.SerialNumber);
            Assert.Equal(Generation.REV11, read.Generation);
            Assert.Equal(Language.DUTCH, read.Language);
            Assert.Equal(123, read.FirmwareVersion);
            Assert.True(read.IsInitialized);

            // A log whose last field (the MCU) ends the file without padding is read the same.
            var bytes = File.ReadAllBytes(files.Rev11Path);
            // Cuts every trailing 0x00 and 0xFF byte: FindLastIndex finds the last byte that is
            // neither, and the range keeps through it. For example, the bytes 'L', 0x00, 0xFF
            // become just 'L'.
            File.WriteAllBytes(files.Rev11Path, bytes[..(Array.FindLastIndex(bytes, b => b != 0x00 && b != 0xFF) + 1)]);
            Assert.Equal(Generation.REV11, PenLogFileReader.ReadFrom(files.Rev11Path).Generation);
        }

        [Fact]
        public void SkeletonParsesAsJsonUtilityDoes()
        {
            // The JSON has an extra key and no lastname; the asserts expect the extra key to be
            // ignored, a missing string to read as null yet write as "", and a missing ageTo to
            // default to 99.
            var skeleton = JsonSerializable<UserSkeleton>.FromJson(
                "{\"id\":\"7\",\"mail\":\"anna@example.org\",\"unknown\":1,\"pens\":[{\"serialNumber\":\"S1\",\"userId\":\"7\"}]}");

            Assert.Equal("anna@example.org", skeleton.mail);
            Assert.Null(skeleton.lastname);
            Assert.Equal("S1", Assert.Single(skeleton.pens).serialNumber);
            Assert.Contains("\"lastname\":\"\"", skeleton.ToJson());
            Assert.Equal(99, JsonSerializable<ProductSkeleton>.FromJson("{\"id\":\"p\"}").ageTo);
        }

        [Fact]
        public void DownloaderSavesTheFileAndReportsAFailedTransfer()
        {
            var source = Path.Combine(DataPath, "source.bin");
            File.WriteAllBytes(source, new byte[] { 1, 2, 3 });
            string saved = null;
            Exception error = null;

            // Two downloads run together: the first must create the nested folder and report
            // folder plus file name, and the second's missing source must reach the error callback
            // as NetworkErrorException. RunUntil waits for both callbacks.
            Downloader.Instance.DownloadAndSave("file://" + source, DataPath + "/nested/dir/", "copy.bin", p => saved = p, e => error = e);
            Downloader.Instance.DownloadAndSave("file://" + source + ".missing", DataPath + "/x/", "y.bin", p => { }, e => error = e);
            RunUntil(() => saved != null && error != null);

            Assert.Equal(DataPath + "/nested/dir/copy.bin", saved);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(saved));
            Assert.IsType<NetworkErrorException>(error);
        }

        [Fact]
        public void ZipUtilUnpacksIntoTheFolder()
        {
            var zip = Path.Combine(DataPath, "songs.zip");
            // The using blocks close the entry writer and the archive before Unzip opens the file.
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("songs-01-a.rav").Open()))
                writer.Write("rav");

            ZipUtil.Unzip(zip, DataPath);

            Assert.Equal("rav", File.ReadAllText(Path.Combine(DataPath, "songs-01-a.rav")));
        }
    }
}
