/*
 * Drives a UI panel that previews the result of a grid drag. It listens to GridInput's start,
 * change and end events, tints circles with skin template colours, shows the current and next
 * numbers, and grows a progress line to the fraction of items gathered. Start caches components,
 * subscribes, then calls EndItemTaken so the panel begins in its hidden resting state.
 * StartItemTaken and ChangeNextItemEvent set _itemTaken and animate the panel in, and EndItemTaken
 * clears the flag and animates it out. The progress line runs through a delayed call and a scale
 * tween whose handles are kept in fields so that ending a drag can stop or finish them.
 */
using Assets.Scripts.Synonia.Grid;
using PririRix.TwoForTwo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia.GUI
{
    public class NextItemPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gridGameObject;
        [SerializeField]
        private GameObject _gameSkinsGameObject;
        [SerializeField]
        private GameObject _gridNextItemGameObject;
        [SerializeField]
        private GameObject _gridCurrentItemGameObject;
        [SerializeField]
        private GameObject _gridNextItemLineGameObject;
        [SerializeField]
        private GameObject _gridCurrentItemLineGameObject;
        [SerializeField]
        private GameObject _nextItemTextGameObject;
        [SerializeField]
        private GameObject _currentItemTextGameObject;
        [SerializeField]
        private GameObject _lineTextGameObject;
        private Text _lineText;
        [SerializeField]
        private Color _defaultGridNextItemGameObjectRoundColor;
        [SerializeField]
        private Color _defaultLineTextColor;
        [SerializeField]
        private float _xPadding;

        private Text _nextItemText;
        private RectTransform _nextItemTextRectTransform;
        private Text _currentItemText;
        private RectTransform _currentItemTextRectTransform;

        /// <summary>
        /// Resting anchored positions captured in Start; EndItemTaken tweens back to them and
        /// ChangeNextItemEvent offsets from them.
        /// </summary>
        private Vector3 _defaultItemPositionVector3;
        private Vector3 _defaultLineTextPositionVector3;
        private float _nextItemPanelStartY;

        /// <summary>
        /// True between StartItemTaken and EndItemTaken; StartDrawCurrentProcentLine reads it so a
        /// line whose delay outlives the drag is not drawn.
        /// </summary>
        private bool _itemTaken;
        private int _lastCurrentNumber;
        private Tween _delayDrawCurrentProcentLineTween;
        private Tween _drawCurrentProcentLineToProcentTween;

        private void Start()
        {
            _nextItemText = _nextItemTextGameObject.GetComponent<Text>();
            _nextItemTextRectTransform = _nextItemTextGameObject.GetComponent<RectTransform>();
            _currentItemText = _currentItemTextGameObject.GetComponent<Text>();
            _currentItemTextRectTransform = _currentItemTextGameObject.GetComponent<RectTransform>();
            _lineText = _lineTextGameObject.GetComponent<Text>();
            _xPadding = _gridCurrentItemLineGameObject.GetComponent<RectTransform>().sizeDelta.x / 1.6f;

            _gridGameObject.GetComponent<GridInput>().ChangeNextItemEvent += new GridInput.OnChangeNextItemEvent(ChangeNextItemEvent);
            _gridGameObject.GetComponent<GridInput>().startTakeItem += new GridInput.OnStartTakingItems(StartItemTaken);
            _gridGameObject.GetComponent<GridInput>().endTakeItem += new GridInput.OnEndTakingItems(EndItemTaken);

            _nextItemPanelStartY = GetComponent<RectTransform>().anchoredPosition.y;
            _defaultItemPositionVector3 = _gridNextItemGameObject.GetComponent<RectTransform>().anchoredPosition;
            _defaultLineTextPositionVector3 = _lineTextGameObject.GetComponent<RectTransform>().anchoredPosition;
            // Both lines start collapsed to zero width; their x scale later encodes the progress
            // fraction.
            _gridNextItemLineGameObject.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
            _gridCurrentItemLineGameObject.GetComponent<RectTransform>().localScale = new Vector3(0, 1);
            // EndItemTaken ignores its argument, so null is accepted here.
            EndItemTaken(null);
        }

        /// <summary>
        /// The next circle takes the skin colour for double the item's number (4 gives the template
        /// for 8), while the current circle and line copy the item's own renderer colour.
        /// </summary>
        private void StartItemTaken(GridItem gridItem)
        {
            _itemTaken = true;
            _nextItemText.text = gridItem.Number.ToString();
            _gridNextItemGameObject.GetComponent<Image>().DOColor(ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(gridItem.Number * 2).MainColor, 0.3f);
            _gridCurrentItemGameObject.GetComponent<Image>().DOColor(gridItem.MainRenderer.color, 0.3f);
            _gridCurrentItemLineGameObject.GetComponent<Image>().DOColor(gridItem.MainRenderer.color, 0.3f);
            _nextItemTextRectTransform.DOScale(1f, 0.3f);

            ZoomPlusAnimation(_gridNextItemGameObject.GetComponent<RectTransform>(), 0.9f);
            _lastCurrentNumber = gridItem.Number;
        }

        /// <summary>
        /// Kills the pending delayed draw and completes any running line tween, whose OnComplete
        /// then collapses the line. Colours, texts and positions then fade back to their captured
        /// defaults over 0.3 s, with the current circle and text lagging by 0.2 s.
        /// </summary>
        private void EndItemTaken(GridItem gridItem)
        {
            _itemTaken = false;

            if (_delayDrawCurrentProcentLineTween != null)
            {
                _delayDrawCurrentProcentLineTween.Kill();
            }

            if (_drawCurrentProcentLineToProcentTween != null)
            {
                _drawCurrentProcentLineToProcentTween.Complete();
                _delayDrawCurrentProcentLineTween.Kill();
            }

            _gridNextItemGameObject.GetComponent<Image>().DOColor(_defaultGridNextItemGameObjectRoundColor, 0.3f);
            _gridCurrentItemGameObject.GetComponent<Image>().DOColor(_defaultGridNextItemGameObjectRoundColor, 0.3f).SetDelay(0.2f);
            _nextItemTextRectTransform.DOScale(0f, 0.3f);
            _gridNextItemGameObject.GetComponent<RectTransform>().DOAnchorPosX(_defaultItemPositionVector3.x, 0.3f);
            _gridNextItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0.3f);
            _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0f);
            _lineTextGameObject.GetComponent<RectTransform>().DOAnchorPosY(_defaultLineTextPositionVector3.y, 0.3f);
            _lineText.DOColor(new Color(_lineText.color.r, _lineText.color.g, _lineText.color.b, 0f), 0.3f);
            _nextItemText.DOColor(new Color(_nextItemText.color.r, _nextItemText.color.g, _nextItemText.color.b, 0f), 0.3f);
            _currentItemText.DOColor(new Color(_currentItemText.color.r, _currentItemText.color.g, _currentItemText.color.b, 0f), 0.3f).SetDelay(0.2f);
            _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0f);
        }

        /// <summary>
        /// Tints both circles and the line from skin templates and writes the labels. It slides the
        /// next circle right by _xPadding and grows the line after 0.3 s.
        /// </summary>
        private void ChangeNextItemEvent(int currentNumber, int currentNumberCount, int maxtCurrentNumber, int nextitemNumber, char letter)
        {
            _gridNextItemGameObject.GetComponent<Image>().DOColor(ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(nextitemNumber).MainColor, 0.3f);
            _gridCurrentItemGameObject.GetComponent<Image>().DOColor(ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(currentNumber).MainColor, 0.3f);
            _gridCurrentItemLineGameObject.GetComponent<Image>().DOColor(ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(currentNumber).MainColor, 0.3f);

            _gridNextItemGameObject.GetComponent<RectTransform>().DOScale(0.7f, 0.3f);

            // A '-' letter always shows the formatted number; any other letter replaces it only
            // while exactly one item is counted, e.g. count 1 with 'A' shows A, count 2 shows the
            // number.
            if (letter.Equals('-'))
            {
                _currentItemTextGameObject.GetComponent<Text>().text = Helpers.FormatGameNumber(currentNumber);
            }
            else
            {
                if (currentNumberCount == 1)
                {
                    _currentItemTextGameObject.GetComponent<Text>().text = letter.ToString();
                }
                else
                {
                    _currentItemTextGameObject.GetComponent<Text>().text = Helpers.FormatGameNumber(currentNumber);
                }
            }

            _nextItemText.text = nextitemNumber.ToString();

            // With max 5 and count 2: 100/5 = 20, times 2 is 40, and 40/100 gives an x scale of
            // 0.4. The division is in float, so a max of 0 gives infinity instead of throwing.
            float procent = 100f / maxtCurrentNumber;
            procent *= currentNumberCount;
            float scaleprocent = procent / 100f;
            _gridNextItemGameObject.GetComponent<RectTransform>().DOAnchorPosX(_defaultItemPositionVector3.x + _xPadding, 0.3f);
            // Delayed so the line grows after the 0.3 s slide; each call overwrites the stored
            // handle.
            _delayDrawCurrentProcentLineTween = DOVirtual.DelayedCall(0.3f, () =>
            {
                StartDrawCurrentProcentLine(scaleprocent);
            });
            _lineText.text = currentNumberCount + " / " + maxtCurrentNumber;
            _lineTextGameObject.GetComponent<RectTransform>().DOAnchorPosY(_defaultLineTextPositionVector3.y + 15f, 0.3f);
            _lineText.DOColor(new Color(_lineText.color.r, _lineText.color.g, _lineText.color.b, 1f), 0.3f);
            _nextItemText.DOColor(new Color(_nextItemText.color.r, _nextItemText.color.g, _nextItemText.color.b, 1f), 0.3f);
            _currentItemText.DOColor(new Color(_currentItemText.color.r, _currentItemText.color.g, _currentItemText.color.b, 1f), 0.3f);
            _lastCurrentNumber = currentNumber;
        }

        /// <summary>
        /// If the drag ends while the line grows, EndItemTaken completes the tween, and OnComplete
        /// sees _itemTaken false and snaps the line to zero.
        /// </summary>
        private void StartDrawCurrentProcentLine(float scaleProcent)
        {
            if (_itemTaken)
            {
                _drawCurrentProcentLineToProcentTween = _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(scaleProcent, 0.3f)
                    .OnComplete(() =>
                        {
                            if (!_itemTaken)
                            {
                                _gridCurrentItemLineGameObject.GetComponent<RectTransform>().DOScaleX(0f, 0f);
                            }
                        });
            }
        }

        /// <summary>
        /// Pulses to the given scale, then rests at 0.8 rather than 1.
        /// </summary>
        private void ZoomPlusAnimation(RectTransform rectTransform, float scale)
        {
            DOTween.Sequence()
                .Append(rectTransform.DOScale(scale, 0.3f))
                .Append(rectTransform.DOScale(0.8f, 0.3f));
        }

        /// <summary>
        /// Waits the given seconds of scaled time, then destroys the object; does nothing unless
        /// started with StartCoroutine.
        /// </summary>
        private System.Collections.IEnumerator RemoveAfterDelay(GameObject removedGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(removedGameObject);
        }

        private void Update()
        {
        }
    }
}
