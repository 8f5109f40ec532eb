using System.Linq;
using PririRix.TwoForTwo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The idle hint: after 12 s without a merge on a board with few pairs, a power-up the player
    /// can pay for pulses; a board with many pairs gets none.
    /// </summary>
    public class HintTests : GameTest
    {
        private Transform[] Buttons => new[] { "x2Btn", "hammerBtn", "shuffleBtn", "stepPanel" }
            .Select(f => f == "stepPanel" ? PartOf<UIUndo>(f).transform : PartOf<UIPowerUpPanel>(f).transform).ToArray();

        [Fact]
        public void WithStarsForX2APowerUpButtonPulses()
        {
            ContinueBoard("2 2 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32 / 4 8 16 32 64 / 2 4 8 16 32", more: ("STARS", 100));
            Transform[] buttons = Buttons;

            Assert.True(LargestScaleOver(15, buttons.Take(3).ToArray()) > 1.1f);
            Assert.Equal(1f, buttons[3].localScale.x);
        }

        [Fact]
        public void ABoardWithManyPairsGetsNoHint()
        {
            ContinueBoard("2 2 8 8 32 / 4 4 16 16 64 / 2 2 8 8 32 / 4 8 16 32 64 / 2 4 8 16 32", more: ("STARS", 100));

            Assert.Equal(1f, LargestScaleOver(15, Buttons));
        }
    }
}
