/*
 * Runs the x2, hammer and shuffle power-up bar, used both in play and inside the no-more-moves
 * popup. Each button is tinted by whether the stars cover its cost, and its cost label follows
 * cost-change events. X2 and hammer are toggles whose selection shows a mask panel, while shuffle
 * applies at once and raises all three costs. ResourceManager, Grid and GameManager events keep
 * the display in sync while enabled, a restart resets the costs, and callers may pass a callback
 * that runs only after an affordable click goes through.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UIPowerUpPanel : MonoBehaviour
    {
        [SerializeField]
        private UIController uiController;
        /// <summary>
        /// Set on the instance inside the no-moves popup, where grid hint animations are
        /// suppressed.
        /// </summary>
        [SerializeField]
        private bool isOnNoMovesPopup;

        [Header("Mask Panels")]
        [SerializeField]
        private RectTransform maskX2PowerUp;
        [SerializeField]
        private RectTransform textMaskX2PowerUp;
        [SerializeField]
        private RectTransform maskHammerPowerUp;
        [SerializeField]
        private RectTransform textHammerPowerUp;

        [Header("Game")]
        [SerializeField]
        private GameManager gameManager;
        [SerializeField]
        private GridInput gridInput;
        [SerializeField]
        private Grid grid;

        [Header("Power Up Buttons")]
        [SerializeField]
        private Button x2Btn;
        [SerializeField]
        private RectTransform x2Shadow;
        [SerializeField]
        private Button hammerBtn;
        [SerializeField]
        private RectTransform hammerShadow;
        [SerializeField]
        private Button shuffleBtn;
        [SerializeField]
        private RectTransform shuffleShadow;
        [SerializeField]
        private Color32 availableBtnColor;
        [SerializeField]
        private Color32 notAvailableBtnColor;

        [Header("Power up cost count")]
        [SerializeField]
        private Text x2CostText;
        [SerializeField]
        private Text hammerCostText;
        [SerializeField]
        private Text shuffleCostText;

        /// <summary>
        /// Time.time of the last shuffle click that passed the 2 second debounce.
        /// </summary>
        private float clickTimeShufflePowerUp;

        private ResourceManager resourceManager
        {
            get { return ResourceManager.Instance; }
        }

        private void Start()
        {
            // Loops of -1 make both mask captions pulse to 1.1 and back forever, half a second
            // each way.
            textMaskX2PowerUp.DOScale(1.1f, 0.5f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
            textHammerPowerUp.DOScale(1.1f, 0.5f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
        }

        /// <summary>
        /// Cost handlers are called directly before subscribing so labels and tints are right
        /// without waiting for a change event; each of them reruns UpdatePowerUpButtons.
        /// </summary>
        private void OnEnable()
        {
            // update power up buttons
            UpdatePowerUpButtons();

            // initialize cost text
            X2PowerUp_OnChangeCost(ResourceManager.Instance.X2PowerUp.Cost);
            HammerPowerUp_OnChangeCost(ResourceManager.Instance.HammerPowerUp.Cost);
            ShufflePowerUp_OnChangeCost(ResourceManager.Instance.ShufflePowerUp.Cost);

            // events
            ResourceManager.Instance.X2PowerUp.OnChangeIsUse += X2PowerUp_OnChangeIsUse;
            ResourceManager.Instance.HammerPowerUp.OnChangeIsUse += HammerPowerUp_OnChangeIsUse;
            ResourceManager.Instance.OnChangeStars += ResourceManager_OnChangeStars;
            ResourceManager.Instance.X2PowerUp.OnChangeCost += X2PowerUp_OnChangeCost;
            ResourceManager.Instance.HammerPowerUp.OnChangeCost += HammerPowerUp_OnChangeCost;
            ResourceManager.Instance.ShufflePowerUp.OnChangeCost += ShufflePowerUp_OnChangeCost;
            grid.OnNeedAnimPowerUpHint += Grid_OnNeedAnimPowerUpHint;
            gameManager.OnRestartGame += GameManager_OnRestartGame;
        }

        private void OnDisable()
        {
            // The singleton and the scene references are checked before unsubscribing, since
            // Unity's null test is true for a destroyed object and teardown order can destroy them
            // first.
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.X2PowerUp.OnChangeIsUse -= X2PowerUp_OnChangeIsUse;
                ResourceManager.Instance.HammerPowerUp.OnChangeIsUse -= HammerPowerUp_OnChangeIsUse;
                ResourceManager.Instance.OnChangeStars -= ResourceManager_OnChangeStars;
                ResourceManager.Instance.X2PowerUp.OnChangeCost -= X2PowerUp_OnChangeCost;
                ResourceManager.Instance.HammerPowerUp.OnChangeCost -= HammerPowerUp_OnChangeCost;
                ResourceManager.Instance.ShufflePowerUp.OnChangeCost -= ShufflePowerUp_OnChangeCost;
            }

            if (gameManager != null)
            {
                gameManager.OnRestartGame -= GameManager_OnRestartGame;
            }

            if(grid != null)
                grid.OnNeedAnimPowerUpHint -= Grid_OnNeedAnimPowerUpHint;
        }

        private void Update()
        {
            // Escape cancels any pending x2 or hammer selection by clearing both IsUse flags.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ResourceManager.Instance.X2PowerUp.IsUse = false;
                ResourceManager.Instance.HammerPowerUp.IsUse = false;
            }
        }

        /// <summary>
        /// Hint type 0 is x2, 1 is hammer and 2 is shuffle; other values are ignored. Two yoyo
        /// loops of 0.3 seconds scale the button and its shadow to 1.15 and back once, 0.6 seconds
        /// in all, and x2 and hammer skip the pulse while already selected.
        /// </summary>
        private void Grid_OnNeedAnimPowerUpHint(int type)
        {
            if (!isOnNoMovesPopup)
            {
                if (type == 0) // x2 Power Up
                {
                    if (!resourceManager.X2PowerUp.IsUse)
                    {
                        x2Btn.transform.DOScale(1.15f, 0.3f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
                        x2Shadow.transform.DOScale(1.15f, 0.3f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
                    }
                }
                else if (type == 1) // hammer Power Up
                {
                    if (!resourceManager.HammerPowerUp.IsUse)
                    {
                        hammerBtn.transform.DOScale(1.15f, 0.3f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
                        hammerShadow.transform.DOScale(1.15f, 0.3f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
                    }
                }
                else if (type == 2) // shuffle Power Up
                {
                    shuffleBtn.transform.DOScale(1.15f, 0.3f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
                    shuffleShadow.transform.DOScale(1.15f, 0.3f).SetLoops(2, DG.Tweening.LoopType.Yoyo);
                }
            }
        }

        /// <summary>
        /// Button-bound entry points: ignored once the game is over, and they pass no callback.
        /// </summary>
        public void ClickX2PowerUp()
        {
            if (!gameManager.IsGameOver)
            {
                ClickX2PowerUp(null);
            }
        }

        public void ClickHammerPowerUp()
        {
            if (!gameManager.IsGameOver)
            {
                ClickHammerPowerUp(null);
            }
        }

        public void ClickShufflePowerUp()
        {
            if (!gameManager.IsGameOver)
            {
                ClickShufflePowerUp(null);
            }
        }

        public void ClickX2PowerUp(System.Action usedCallback)
        {
            // Affordable when the stars at least match the cost, for example 10 stars against a
            // cost of 10 leaves 0 and passes; otherwise the stars shop opens with a click source
            // naming the power-up.
            if (resourceManager.Stars - resourceManager.X2PowerUp.Cost >= 0)
            {
                // Each affordable click flips the selection, so a second one cancels it; the
                // callback runs in both cases.
                resourceManager.X2PowerUp.IsUse = !resourceManager.X2PowerUp.IsUse;

                if (resourceManager.X2PowerUp.IsUse)
                {
                    GameAnalytics.Instance.TrackPowerUpClickActivate("x2");
                }
                else
                {
                    GameAnalytics.Instance.TrackPowerUpClickCancel("x2");
                }

                if (usedCallback != null)
                {
                    usedCallback();
                }
            }
            else
            {
                uiController.ShopStarsPopup.SetClickSource("x2 power-up - no coins");
                uiController.AnimShowShopStarsPopup();
            }

            // The click is tracked whether or not the stars sufficed.
            GameAnalytics.Instance.TrackPowerUpClick("x2");
        }

        public void ClickHammerPowerUp(System.Action usedCallback)
        {
            // Same affordability check and toggle as the x2 method, with hammer analytics and shop
            // source.
            if (resourceManager.Stars - resourceManager.HammerPowerUp.Cost >= 0)
            {
                resourceManager.HammerPowerUp.IsUse = !resourceManager.HammerPowerUp.IsUse;

                if (resourceManager.HammerPowerUp.IsUse)
                {
                    GameAnalytics.Instance.TrackPowerUpClickActivate("hammer");
                }
                else
                {
                    GameAnalytics.Instance.TrackPowerUpClickCancel("hammer");
                }

                if (usedCallback != null)
                {
                    usedCallback();
                }
            }
            else
            {
                uiController.ShopStarsPopup.SetClickSource("hammer power-up - no coins");
                uiController.AnimShowShopStarsPopup();
            }

            GameAnalytics.Instance.TrackPowerUpClick("hammer");
        }

        public void ClickShufflePowerUp(System.Action usedCallback)
        {
            // Clicks within 2 seconds of the last passing one are ignored entirely, analytics
            // included; the timestamp is set whether or not the shuffle was affordable.
            if (Time.time - clickTimeShufflePowerUp > 2f)
            {
                if (resourceManager.Stars - resourceManager.ShufflePowerUp.Cost >= 0)
                {
                    // Apply runs before the grid shuffles; afterwards all three costs go up, so
                    // one shuffle makes every power-up more expensive until a restart resets them.
                    resourceManager.ShufflePowerUp.Apply();
                    gridInput.ShufflePowerUp();
                    resourceManager.HammerPowerUp.UpCost();
                    resourceManager.X2PowerUp.UpCost();
                    resourceManager.ShufflePowerUp.UpCost();
                    UpdatePowerUpButtons();
                    GameAnalytics.Instance.TrackPowerUpUse("shuffle");
                    DeltaDNAAnalytics.Instance.TrackPowerUpUsed(ResourceManager.Instance, "shuffle");

                    if (usedCallback != null)
                    {
                        usedCallback();
                    }
                }
                else
                {
                    uiController.ShopStarsPopup.SetClickSource("shuffle power-up - no coins");
                    uiController.AnimShowShopStarsPopup();
                }

                clickTimeShufflePowerUp = Time.time;
                GameAnalytics.Instance.TrackPowerUpClick("shuffle");
            }
        }

        /// <summary>
        /// Tints each button with availableBtnColor when stars minus its cost is at least 0, else
        /// notAvailableBtnColor; it reruns on every star, cost or selection change.
        /// </summary>
        private void UpdatePowerUpButtons()
        {
            // x2 Power Up
            if (resourceManager.Stars - resourceManager.X2PowerUp.Cost >= 0)
            {
                x2Btn.image.color = availableBtnColor;
            }
            else
            {
                x2Btn.image.color = notAvailableBtnColor;
            }

            // Hammer Power Up
            if (resourceManager.Stars - resourceManager.HammerPowerUp.Cost >= 0)
            {
                hammerBtn.image.color = availableBtnColor;
            }
            else
            {
                hammerBtn.image.color = notAvailableBtnColor;
            }

            // Shuffle Power Up
            if (resourceManager.Stars - resourceManager.ShufflePowerUp.Cost >= 0)
            {
                shuffleBtn.image.color = availableBtnColor;
            }
            else
            {
                shuffleBtn.image.color = notAvailableBtnColor;
            }
        }

        /// <summary>
        /// Shows the mask while x2 is selected and hides it when cleared.
        /// </summary>
        private void X2PowerUp_OnChangeIsUse(bool isUse)
        {
            maskX2PowerUp.gameObject.SetActive(isUse);
            UpdatePowerUpButtons();
        }

        private void HammerPowerUp_OnChangeIsUse(bool isUse)
        {
            maskHammerPowerUp.gameObject.SetActive(isUse);
            UpdatePowerUpButtons();
        }

        private void ResourceManager_OnChangeStars(int value)
        {
            UpdatePowerUpButtons();
        }

        /// <summary>
        /// A restart calls ResetCost on all three power-ups, then retints the buttons.
        /// </summary>
        private void GameManager_OnRestartGame()
        {
            resourceManager.X2PowerUp.ResetCost();
            resourceManager.HammerPowerUp.ResetCost();
            resourceManager.ShufflePowerUp.ResetCost();
            UpdatePowerUpButtons();
        }

        /// <summary>
        /// Each cost handler writes the new cost to its label and retints, because affordability
        /// depends on the cost.
        /// </summary>
        private void ShufflePowerUp_OnChangeCost(int cost)
        {
            shuffleCostText.text = cost.ToString();
            UpdatePowerUpButtons();
        }

        private void HammerPowerUp_OnChangeCost(int cost)
        {
            hammerCostText.text = cost.ToString();
            UpdatePowerUpButtons();
        }

        private void X2PowerUp_OnChangeCost(int cost)
        {
            x2CostText.text = cost.ToString();
            UpdatePowerUpButtons();
        }
    }
}
