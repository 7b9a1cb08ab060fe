/*
 * Checks, through the game driver shared by the Game test collection, the screens started in
 * order, the signed-in gamer count and the presentation bounds size.
 */
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace FunInTheGulf.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameDriver driver;
        public StartTests(GameDriver driver) { this.driver = driver; }

        [Fact]
        public void IntroClipsSkipSignInSplashThenMainMenu()
        {
            // Assert.Equal compares the sequences element by element, so the start order matters
            // as well as the names.
            Assert.Equal(new[] { "CompanyIntro/", "GameIntro/", "Splash/Splash", "Menu/MainMenu" }, driver.Started);
            Assert.Equal(1, driver.Invoke(() => Gamer.SignedInGamers.Count));
            Assert.Equal(new Point(1280, 720), driver.Invoke(() => driver.Game.GraphicsDevice.PresentationParameters.Bounds.Size));
        }
    }
}
