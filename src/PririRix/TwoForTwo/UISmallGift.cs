/*
 * A small gift button that shows either an available panel or a countdown panel, switched on each
 * gift timer tick. Clicking it opens the Gift state while a gift is available. The available
 * panel's icon wiggles in an endless loop that starts in Start.
 */
using Assets.Scripts.Synonia.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UISmallGift : MonoBehaviour
    {
        [SerializeField] private Assets.Scripts.Synonia.GameManager game;
        [SerializeField] private SoundManager sound;
        [SerializeField] private RectTransform innerRectTr;

        [SerializeField] private RectTransform activeState;
        [SerializeField] private RectTransform notActiveState;

        [SerializeField] private RectTransform activeStateIcon;
        [SerializeField] private Text time;

        private ResourceManager rm;
        private Sequence animSq;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void Start()
        {
            animSq = DOTween.Sequence();

            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 3), .15f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, -3), .3f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 1), .15f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 0), .1f));
            animSq.Append(activeStateIcon.DOLocalRotate(new Vector3(0, 0, 0), 1.2f));

            // Not paused, so it plays from Start on. One loop lasts 1.9 s, including a 1.2 s rest
            // at 0.
            animSq.SetLoops(-1);
        }

        // The endless wiggle is not tied to the icon, so it is ended with the button.
        private void OnDestroy()
        {
            animSq.Kill();
        }

        private void OnEnable()
        {
            // rm is already set because Awake runs before OnEnable.
            rm.Gift.OnUpdateTime += Gift_OnUpdateTime;
        }

        private void OnDisable()
        {
            if (!ResourceManager.IsNull)
            {
                rm.Gift.OnUpdateTime -= Gift_OnUpdateTime;
            }
        }

        /// <summary>
        /// The panels change only on timer ticks, so after enabling they keep their previous state
        /// until the first tick.
        /// </summary>
        private void Gift_OnUpdateTime()
        {
            if (rm.Gift.IsAvailable)
            {
                activeState.gameObject.SetActive(true);
                notActiveState.gameObject.SetActive(false);
            }
            else
            {
                activeState.gameObject.SetActive(false);
                notActiveState.gameObject.SetActive(true);
                time.text = rm.Gift.PrintTime;
            }
        }

        public void Click()
        {
            // After game over, a click is refused only on the map; in any other state it falls
            // through to the availability check.
            if (game.IsGameOver)
            {
                if (game.GetGameState().state == State.Map)
                {
                    sound.PlaySound("UINegativeClick");
                    return;
                }
            }

            if (rm.Gift.IsAvailable)
            {
                game.SetGameState(new StateEntity(State.Gift));
                sound.PlaySound("UIClick");
            }
            else
            {
                sound.PlaySound("UINegativeClick");
            }
        }
    }
}
