using System;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// One power-up of the round: its star cost, its uses and whether it is armed. Each use
    /// raises the cost by a fixed step and a new round puts it back to the base cost. The base
    /// costs and steps are set in ResourceManager: x2 30 (+10), hammer 20 (+10), shuffle 10 (+5).
    /// </summary>
    public class PowerUp
    {
        private readonly int baseCost;
        private readonly int costStep;
        private int cost;
        private int countUse;
        private bool isUse;

        public event Action<bool> OnChangeIsUse;
        public event Action<int> OnChangeCost;

        public PowerUp(int baseCost, int costStep)
        {
            this.baseCost = baseCost;
            this.costStep = costStep;
            this.cost = baseCost;
        }

        public int Cost { get { return cost; } }

        /// <summary>
        /// Uses in the current round, for the analytics of its end.
        /// </summary>
        public int CountUse { get { return countUse; } }

        public bool IsUse
        {
            get { return isUse; }
            set
            {
                isUse = value;
                OnChangeIsUse?.Invoke(isUse);
            }
        }

        public void Apply()
        {
            countUse++;
        }

        public void UpCost()
        {
            SetCost(cost + costStep);
        }

        /// <summary>
        /// Called when a round restarts, so the use count starts over with the cost.
        /// </summary>
        public void ResetCost()
        {
            countUse = 0;
            SetCost(baseCost);
        }

        private void SetCost(int value)
        {
            cost = value;
            OnChangeCost?.Invoke(cost);
        }
    }
}
