/*
 * Checks that every button that needs the network refuses offline. Each one shows a "No internet
 * connection" message and leaves no trace of the call it would make in the press output. The
 * Theory opens the owning window first, switches the network off, presses the button, then closes
 * the message. The undo test checks that a refused undo leaves the board and the undo count as
 * they were.
 */
using Assets.Scripts.Synonia;
using PririRix.TwoForTwo;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the network can refuse: each button that needs the network says so offline and calls
    /// nothing.
    /// </summary>
    public class OfflineTests : GameTest
    {
        private const string NoInternet = "No internet connection";

        [Theory]
        [InlineData("UIMenu.ShowLeaderboard", "social")]
        [InlineData("UIMenu.ShowAchievements", "social")]
        [InlineData("UIMenu.BuyRemoveAds", "purchase")]
        [InlineData("UIController.OnMoreAppsButtonClicked", "ad ")]
        [InlineData("UIShopStars.ClickBuyStars 4", "purchase")]
        [InlineData("UISettings.ClickGPGSign", "social")]
        [InlineData("UISettings.RestorePurchases", "restore")]
        [InlineData("UISkinCell[1].BuySkin", "purchase")]
        [InlineData("UIStarterPack.ClickBuy", "purchase")]
        public void OfflineANetworkButtonSaysSoAndCallsNothing(string button, string call)
        {
            // The starter pack is saved as created now and not finished, so its window can be
            // opened from the menu.
            Launch(Returning(("SP_CREATED_TIME", Helpers.GetCurrentUnixTimestamp()), ("SP_IS_FINISHED", 0)));
            // "UISkinCell[1].BuySkin" becomes "UISkinCell"; windows not listed in the switch are
            // pressed straight from the menu.
            string window = button.Split('.')[0].Split('[')[0];
            string opener = window switch
            {
                "UIShopStars" => "UIMenu.ClickCoinButton",
                "UISettings" => "UIMenu.ClickSettingsButton",
                "UISkinCell" => "UIMenu.ClickShopButton",
                "UIStarterPack" => "UIMenu.ClickStartedPackButton",
                _ => null
            };
            if (opener != null)
            {
                Press(opener);
            }
            // The network goes off only after the window is open, so opening it is not affected.
            Run("online off");

            string output = Press(button);

            // The output of the press must not contain the word for the call, such as "purchase"
            // or "social".
            Assert.DoesNotContain(call, output);
            Assert.Contains("popup UIMessagePopup: " + NoInternet, Screen());
            Press("UIMessagePopup.oneYesButton");
            Assert.DoesNotContain(NoInternet, Screen());
        }

        [Fact]
        public void OfflineUndoLeavesTheBoardAndTheUndos()
        {
            NewClassicGame();
            Run("touch " + Pair());
            string after = Numbers();
            Run("online off");

            Press("UIUndo.ClickUndoStep");

            Assert.Contains(NoInternet, Screen());
            Assert.Equal(after, Numbers());
            // The count stays at 3, so the refused undo was not charged.
            Assert.Equal(3, Rm.Undo.Count);
        }
    }
}
