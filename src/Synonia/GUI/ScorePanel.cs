/*
 * Keeps the current and best score labels in step with ResourceManager and scores each grid match.
 * GridInput take and place events record the pending score in _lastScore and _lastCount. The end
 * of a drag shows a localized message chosen by that count. GridMatch's match event adds the
 * score, raises the best score when beaten and pulses the labels. ResourceManager and GameManager
 * handlers are added in OnEnable and removed in OnDisable, while grid events are attached once in
 * Start.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using PririRix.TwoForTwo;
using Synonia.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Synonia.GUI
{
    public class ScorePanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject grid;
        [SerializeField]
        private GameObject _bestSoceNumberGameObject;
        [SerializeField]
        private GameObject _currentSoceNumberGameObject;
        [SerializeField]
        private Text nextScoreText;
        /// <summary>
        /// Set by AddScoreInformation and read by HideScoreInformation; nothing here resets them
        /// after a drag.
        /// </summary>
        private int _lastScore;
        private int _lastCount;
        [SerializeField]
        private GameObject _soundManagerGameObject;
        private LocalizationManager _localizationManager;
        [SerializeField]
        private GameManager game;
        /// <summary>
        /// Localization keys indexed 0 to 4 by item count, so at least five entries are needed.
        /// </summary>
        [SerializeField]
        private List<string> _addScoreStrings = new List<string>();
        private GameSkins _gameSkins;

        private void Awake()
        {
            _localizationManager = FindObjectOfType<LocalizationManager>();
            _gameSkins = FindObjectOfType<GameSkins>();
        }

        private void Start()
        {
            grid.GetComponent<GridMatch>().matchItem += new GridMatch.OnMatchItemEvent(AddScore);
            grid.GetComponent<GridInput>().takeItem += new GridInput.OnTakeItemEvent(AddScoreInformation);
            grid.GetComponent<GridInput>().placeItem += new GridInput.OnPlaceItemEvent(AddScoreInformation);
            grid.GetComponent<GridInput>().endTakeItem += new GridInput.OnEndTakingItems(HideScoreInformation);
        }

        private void OnEnable()
        {
            ResourceManager.Instance.OnChangeScore += ResourceManager_OnChangeScore;
            ResourceManager.Instance.OnChangeBestScore += ResourceManager_OnChangeBestScore;
            game.OnChangeGameState += GameManager_OnChangeGameState;
            game.OnRestartGame += GameManager_OnRestartGame;
            // Called directly once so the labels are right as soon as the panel is enabled.
            ResourceManager_OnChangeScore(ResourceManager.Instance.CurrentScore);
            ResourceManager_OnChangeBestScore(ResourceManager.Instance.BestScore, ResourceManager.Instance.CurrentGameMode);
        }

        private void OnDisable()
        {
            // Checked first so unsubscribing never touches a ResourceManager reported as absent or
            // a missing GameManager.
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeScore -= ResourceManager_OnChangeScore;
                ResourceManager.Instance.OnChangeBestScore -= ResourceManager_OnChangeBestScore;
            }

            if (game != null)
            {
                game.OnRestartGame -= GameManager_OnRestartGame;
                game.OnChangeGameState -= GameManager_OnChangeGameState;
            }
        }

        private void GameManager_OnRestartGame()
        {
            _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
        }

        private void ResourceManager_OnChangeScore(int score)
        {
            _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();
        }

        private void ResourceManager_OnChangeBestScore(int bestScore, GameMode mode)
        {
            // Changes for other game modes are ignored, and the label reads BestScore rather than
            // the passed value.
            if (ResourceManager.Instance.CurrentGameMode == mode)
            {
                _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
            }
        }

        private void GameManager_OnChangeGameState(StateEntity newEntity, StateEntity prevEntity)
        {
            if (newEntity.state == State.LoaderGrid)
            {
                _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();
                _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
            }
        }

        /// <summary>
        /// Skipped when the last preview scored 0, as with a single item. Count 1–2 picks index 0,
        /// 3–4 index 1, 5–6 index 2, 7–8 index 3, and 9 or more index 4. The animation plays only
        /// above count 1.
        /// </summary>
        private void HideScoreInformation(GridItem gridItem)
        {
            if (_lastScore != 0)
            {
                if (_lastCount <= 2)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[0]);
                }
                else if (_lastCount <= 4)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[1]);
                }
                else if (_lastCount <= 6)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[2]);
                }
                else if (_lastCount <= 8)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[3]);
                }
                else
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[4]);
                }

                if (_lastCount > 1)
                {
                    DOTween.Sequence()
                        .Append(nextScoreText.rectTransform.DOScale(1.4f, 0.2f).SetEase(Ease.InOutQuad))
                        .Append(nextScoreText.rectTransform.DOScale(0, 0.2f).SetDelay(0.6f).SetEase(Ease.InQuad));
                }
            }
        }

        /// <summary>
        /// A repeated score is ignored unless count is 1, so going from 2 to 3 items (both
        /// Number*2) keeps _lastCount at 2.
        /// </summary>
        private void AddScoreInformation(GridItem gridItem, int count)
        {
            int nextScore = GetScoreFor(gridItem, count);

            if (_lastScore == nextScore && count != 1)
            {
                return;
            }

            nextScoreText.color = ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(gridItem.Number).MainColor;
            _lastScore = nextScore;
            _lastCount = count;
        }

        private void AddScore(List<GridItem> takenGridItems, int nextnumber)
        {
            // The first taken item's number sets the base, so the list must be non-empty.
            int score = GetScoreFor(takenGridItems[0], takenGridItems.Count);
            ResourceManager.Instance.CurrentScore += score;
            _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();

            // Only a strict beat updates the best score and pulses its label; a tie leaves it.
            if (ResourceManager.Instance.BestScore < ResourceManager.Instance.CurrentScore)
            {
                ResourceManager.Instance.SetBestScore(ResourceManager.Instance.CurrentScore,
                    ResourceManager.Instance.CurrentGameMode);
                ZoomPlusAnimation(_bestSoceNumberGameObject.GetComponent<RectTransform>(), 1.1f);
            }

            ZoomPlusAnimation(_currentSoceNumberGameObject.GetComponent<RectTransform>(), 1.1f);
            _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();
            _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
        }

        /// <summary>
        /// Score = Number * 2^floor(log2 count) * (1 + floor(log2 count - 1)). Count 1 gives 1 * 0
        /// = 0, count 3 gives 2 * 1, and count 4 gives 4 * 2, so four items of number 8 score 64.
        /// </summary>
        private int GetScoreFor(GridItem gridItem, int count)
        {
            return (int)Mathf.Round(gridItem.Number * Mathf.Pow(2, Mathf.FloorToInt(Mathf.Log(count, 2))) *
                     (1 + Mathf.FloorToInt(Mathf.Log(count, 2) - 1)));
        }

        /// <summary>
        /// Pulses to the given scale over 0.3 s and settles back at 1.
        /// </summary>
        private void ZoomPlusAnimation(RectTransform rectTransform, float scale)
        {
            DOTween.Sequence()
                .Append(rectTransform.DOScale(scale, 0.3f))
                .Append(rectTransform.DOScale(1, 0.3f));
        }

        private void Update()
        {
        }
    }
}
