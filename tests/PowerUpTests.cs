/*
 * Tests the star prices of the three power-ups. Costs reads the X2, hammer and shuffle prices in
 * that order. Each use raises all three prices, and a restart puts them back to 30, 20 and 10. A
 * power-up is refused when the stars fall short, and stars leave only when the power-up is
 * actually applied.
 */
using System.Linq;
using PririRix.TwoForTwo;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Power-up prices: paid in stars, raised for all three on every use, back to the base in a new
    /// game, and never spent without the stars.
    /// </summary>
    public class PowerUpTests : GameTest
    {
        /// <summary>
        /// The largest tile is 64; the row above the bottom row, y=1, is "4 8 16 32 64".
        /// </summary>
        private const string Board = "2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 2 8 16 32";

        private static int[] Costs => new[] { Rm.X2PowerUp.Cost, Rm.HammerPowerUp.Cost, Rm.ShufflePowerUp.Cost };

        [Fact]
        public void EveryUseRaisesAllThreePricesUntilANewGame()
        {
            ContinueBoard(Board, more: ("STARS", 200));
            Assert.Equal(new[] { 30, 20, 10 }, Costs);

            Press("UIPowerUpPanel.ClickX2PowerUp");
            Run("tap 1,1");
            // Every use adds 10 to the X2 and hammer prices and 5 to the shuffle price.
            Assert.Equal(new[] { 40, 30, 15 }, Costs);
            Press("UIPowerUpPanel.ClickHammerPowerUp");
            Run("tap 2,2");
            Assert.Equal(new[] { 50, 40, 20 }, Costs);
            Press("UIPowerUpPanel.ClickShufflePowerUp");

            Assert.Equal(new[] { 60, 50, 25 }, Costs);
            // Each price is paid before it rises: 30 for X2, 30 for the hammer after the first
            // raise, and 20 for shuffle, leaving 120.
            Assert.Equal(200 - 30 - 30 - 20, Rm.Stars);
            Assert.Equal("60", PartOf<UIPowerUpPanel>("x2CostText").GetComponent<Text>().text);

            Press("UIController.RestartGame");
            Assert.Equal(new[] { 30, 20, 10 }, Costs);
            Assert.Equal("30", PartOf<UIPowerUpPanel>("x2CostText").GetComponent<Text>().text);
        }

        [Fact]
        public void APowerUpBeyondTheStarsOpensTheStarShopAndAnArmedOneIsPutDownFree()
        {
            ContinueBoard(Board, more: ("STARS", 25));

            // The 25 stars are short of the X2 price of 30, so the star shop opens and nothing is
            // armed.
            Press("UIPowerUpPanel.ClickX2PowerUp");
            Assert.False(Rm.X2PowerUp.IsUse);
            Assert.Contains("popup UIShopStars", Screen());
            Run("back");

            Press("UIPowerUpPanel.ClickHammerPowerUp");
            Assert.Contains("hammer armed", Screen());
            // The hammer costs 20, so it arms; pressing it again disarms it and the stars stay at
            // 25.
            Press("UIPowerUpPanel.ClickHammerPowerUp");
            Assert.DoesNotContain("hammer armed", Screen());
            Assert.Equal(25, Rm.Stars);
        }

        [Fact]
        public void X2LeavesTheLargestTileAlone()
        {
            ContinueBoard(Board, more: ("STARS", 100));
            Press("UIPowerUpPanel.ClickX2PowerUp");

            // The 64 at 4,1 is the largest tile, so it stays 64, no stars are taken and X2 stays
            // armed.
            Run("tap 4,1");
            Assert.Equal(64, Cell(4, 1));
            Assert.Equal(100, Rm.Stars);
            Assert.True(Rm.X2PowerUp.IsUse);

            Run("tap 3,1");
            Assert.Equal(64, Cell(3, 1));
            // The 32 at 3,1 doubles to 64 and the 30 stars are paid now, leaving 70.
            Assert.Equal(70, Rm.Stars);
        }
    }
}
