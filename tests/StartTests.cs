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
            BootInFrench();

            var screen = Player.Program.Describe();
            Assert.Contains("FrameHeader/PenStateRegion", screen);
            Assert.Contains("NavigationBar/NavigationBarButton", screen);
            Assert.DoesNotContain("LanguageSelection", screen);
            Assert.Equal(Language.FRENCH, ManagerService.Instance.Language);
        }
    }
}
