using PririRix.TwoForTwo;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The stars a new best tile pays, doubled by a video and still owed after a restart, the skin
    /// that 100 stars buy, and the skin a purchase puts on the board.
    /// </summary>
    public class RewardTests : GameTest
    {
        [Fact]
        public void AnUnclaimedDoubledTileRewardIsOfferedAgainAfterARestart()
        {
            ContinueBoard("2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 512 512 8 16 32");
            Run("touch 0,0 1,0");
            Assert.Contains("1K reached! | 10", Screen());

            Press("UIReachedStar.ClickAddStarsAfterRwd");
            Assert.Contains("1K reached! | 20", Screen());
            Run("restart");

            Assert.Contains("popup UIReachedStar: 1K reached! | 20", Screen());
            Run("wait 1");
            Press("UIReachedStar.ClickContinue");
            Assert.Equal(20, Rm.Stars);
            Assert.DoesNotContain("UIReachedStar", Screen());
        }

        [Fact]
        public void AHundredStarsBuyASkinNotOwnedYet()
        {
            Launch(Returning(("STARS", 100)));

            Press("UIController.ChangeStateToRndSkinShop");

            Assert.Equal(State.Menu, Now);
            Assert.Equal(0, Rm.Stars);
            Press("UIMenu.ClickShopButton");
            Assert.Contains("USE | Winter", Screen());

            // Bought in the open shop, the skin is drawn there as owned at once.
            Launch(Returning(("STARS", 100), ("SKIN_BOUGHT_8", 0)));
            Press("UIMenu.ClickShopButton");
            Press("UIController.ChangeStateToRndSkinShop");
            Assert.Equal(State.SkinsShop, Now);
            Assert.Equal(0, Rm.Stars);
            Assert.Contains("USE | Winter", Screen());
            Run("back");
            Assert.Equal(State.Menu, Now);
        }

        [Fact]
        public void ClosingTheShopRedrawsTheSameBoardInTheWornSkin()
        {
            const string board = "2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 2 8 16 32";
            ContinueBoard(board, more: ("SKIN_BOUGHT_8", 1));
            Press("UIController.ChangeStateToPauseInGame");
            Press("UIPause.ClickSkinStoreButton");

            Press("UISkinCell[1].SelectSkin");
            Press("UIController.ChangeToPrevState");
            Settle();

            Assert.Equal(State.Play, Now);
            Assert.Equal(board, Numbers());
            Assert.StartsWith("TileWinter", Tiles[0, 0].name);
        }
    }
}
