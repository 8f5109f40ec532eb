using PririRix.TwoForTwo;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The back key and the state history: the topmost popup goes first, the state before comes
    /// back, the tutorial cannot be left, and a closed popup leaves the game as it was.
    /// </summary>
    public class NavigationTests : GameTest
    {
        [Fact]
        public void BackClosesTheTopmostPopupFirstThenReturnsToTheStateBefore()
        {
            Launch(Returning());
            Press("UIMenu.ClickSettingsButton");
            Run("online off");
            Press("UISettings.ShowLeaderboard");

            Run("back");
            Assert.DoesNotContain("UIMessagePopup", Screen());
            Assert.Equal(State.Settings, Now);
            Run("back");

            Assert.Equal(State.Menu, Now);
            Assert.DoesNotContain("UISettings", Screen());
        }

        [Fact]
        public void TheTutorialCannotBeLeftWithBack()
        {
            Launch();
            Run("back");
            Assert.Equal(State.Tutorial, Now);
        }
    }
}
