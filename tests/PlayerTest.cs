using System;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.PenAccess;
using Garroza.Tiptoi.UILayer;
using UnityEngine;
using Xunit;
using PlayerProgram = Player.Program;

namespace Tests
{
    /// <summary>
    /// Tests that start the app as the player does (the scene's Bootstrapper and the prefabs) and drive it
    /// with what a person does on the screen.
    /// </summary>
    [Collection(BackendCollection.Name)]
    public abstract class PlayerTest : EngineTest
    {
        protected static bool Shown(string name) => PlayerProgram.Describe().Contains("/" + name);

        protected static void WaitShown(string name, float seconds = 20) => RunUntil(() => Shown(name), seconds);

        protected static void Click(string name) => PlayerProgram.Click(PlayerProgram.Find(name));

        protected static void Type(string name, string text) => PlayerProgram.Type(PlayerProgram.Find(name), text);

        /// <summary>The pointer comes over the object and stays (a tile then shows its download button).</summary>
        protected static void Hover(string name) => UnityEngine.EventSystems.SimulatedPointer.Hover(PlayerProgram.Find(name));

        /// <summary>The path of the product tile that shows the text.</summary>
        protected static string Tile(string text)
        {
            var line = PlayerProgram.Describe().Split('\n').First(l => l.EndsWith($"  \"{text}\"") && l.Contains("ProductItem"));
            var path = line.Substring(0, line.IndexOf("  "));
            return path.Substring(0, path.LastIndexOf('/'));
        }

        protected static bool IsNormal() => AppController.Instance != null && AppController.Instance.CurrentState == AppState.Normal;

        /// <summary>Starts the app on an empty data folder, gives tracking consent and waits for the main screen.</summary>
        protected static void Boot()
        {
            PlayerProgram.Start();
            ConsentAndWaitForTheMainScreen();
        }

        /// <summary>Boots as <see cref="Boot"/> on a French system, choosing French on the first start.</summary>
        protected static void BootInFrench()
        {
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "French");
            try
            {
                PlayerProgram.Start();
                WaitShown("frButton");
                Click("frButton");
                Click("_okButton");
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            }
            ConsentAndWaitForTheMainScreen();
        }

        private static void ConsentAndWaitForTheMainScreen()
        {
            WaitShown("TrackingPopup/confirmButton");
            Click("TrackingPopup/confirmButton");
            RunUntil(IsNormal, 30);
            WaitShown("_activeScreenContainer/DownloadScreen");
        }

        /// <summary>The app's pen search is static: it is left idle for the next test.</summary>
        public override void Dispose()
        {
            PenService.Instance.StopConnectionChecks();
            Engine.RunUntil(() => !PenAllDrivesInspector.IsSearching, 15);
            base.Dispose();
        }
    }
}
