using Hail.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main hub, used by the Player's typed commands.</summary>
    public class HubTests
    {
        [Fact]
        public void TheHubOpensOnTheBattleTabAndABottomBarTapMovesItToThatTab()
        {
            MainHubController hub = GameHost.BootToHub();
            GameHost.Play("wait 0.5");
            Assert.Equal(MainHubController.HubScreens.Battle, hub.GetCurrentTabType());

            // The bottom bar's buttons follow the hub's screens: the second is the loadout.
            GameHost.Play("tap globalbottombar(Clone)/_ButtonsContainer/btnglobalmenu(Clone)[1]", "wait 1.5");

            Assert.Equal(MainHubController.HubScreens.Loadout, hub.GetCurrentTabType());
            Assert.Equal(1f, hub.GetHubTabController<LoadoutTabController>(MainHubController.HubScreens.Loadout).CanvasGroup.alpha);
            Assert.Equal(0f, hub.GetHubTabController<BELNEZA.Keystone.UI.TabViewCell>(MainHubController.HubScreens.Battle).CanvasGroup.alpha);
        }
    }
}
