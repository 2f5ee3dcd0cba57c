using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Views.Common.Login.View;
using GalbeRio.Views.Common.Menu;
using Xunit;

namespace GalbeRio.Tests
{
    [Collection("app")]
    public class StartAndSignInTests
    {
        readonly AppFixture _app;
        readonly AppDriver _driver;

        public StartAndSignInTests(AppFixture app)
        {
            _app = app;
            _driver = new AppDriver(app);
        }

        [Fact]
        public async Task StartShowsLoginPage()
        {
            await _driver.StartFresh();

            Assert.IsType<LoginPage>(await _driver.CurrentPage());
        }

        [Fact]
        public async Task SignInWithGoodUserReachesTheMainMenu()
        {
            await _driver.StartFresh();
            var menu = await _driver.SignInToMenu("employee@example.test", "employee123");

            Assert.NotNull(menu);
        }
    }
}
