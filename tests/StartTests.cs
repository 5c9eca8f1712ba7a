using System;
using Garroza.Tiptoi.BusinessLayer;
using Xunit;
using Language = Garroza.Tiptoi.Common.Language;

namespace Tests
{
    public class StartTests : PlayerTest
    {
        [Fact]
        public void FirstStartAsksLanguageAndConsentThenBootsToTheMainScreen()
        {
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "French");
            try
            {
                Player.Program.Start();
                WaitShown("frButton");
                Click("frButton");
                Click("_okButton");
                WaitShown("TrackingPopup/confirmButton");
                Click("TrackingPopup/confirmButton");
                RunUntil(IsNormal, 30);
                WaitShown("_activeScreenContainer/DownloadScreen");

                var screen = Player.Program.Describe();
                Assert.Contains("FrameHeader/PenStateRegion", screen);
                Assert.Contains("NavigationBar/NavigationBarButton", screen);
                Assert.DoesNotContain("LanguageSelection", screen);
                Assert.Equal(Language.FRENCH, ManagerService.Instance.Language);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            }
        }
    }
}
