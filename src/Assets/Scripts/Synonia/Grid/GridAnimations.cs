/*
 * Plays DOTween feedback for grid items in response to events raised by the GridInput and Grid
 * components on the grid object, which Start subscribes to. Handlers store some of their sequences
 * on the GridItem (FadeFromSpawnSequence, FadeToSequence, TakeItemSequence) so that later events
 * can stop or finish them first. Short-lived halo and star objects come from the TrashMan pool and
 * are despawned by a coroutine or by a tween's OnComplete. Several handlers toggle
 * IsAvailableToMatch so that items stay out of matching while they move.
 */
using DG.Tweening;
using PririRix.TwoForTwo.Common.Scripts;
using PririRix.TwoForTwo.Common.Scripts.Abstractions.Skins;
using PririRix.TwoForTwo.Stores;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridAnimations : MonoBehaviour
    {
        #region Vars

        [SerializeField] private GameObject _gridGameObject;
        [SerializeField] private GameObject _gameSkinsGameObject;
        [SerializeField] private GameObject _starGameObject;
        [SerializeField] private GameObject _starUiGameObject;
        [SerializeField] private GameObject _griditemAnimationGameObject;
        [SerializeField] private GameObject _griditemRoundGameObject;
        [SerializeField] private Camera _uiCamera;
        [SerializeField] private GameObject topStarIcon;

        /// <summary>
        /// Seconds per grid cell of travel; all fall and spawn durations are multiples of it.
        /// </summary>
        [SerializeField] private float _gridItemSpeed = 0.3f;
        [SerializeField] private float _pauseAfterItemConvert = 0.3f;

        public float PauseAfterItemConvert { get => _pauseAfterItemConvert; }

        private GridPool _gridPool;

        private const double Tolerance = 0.01;

        #endregion

        #region Awake

        void Awake()
        {
            _gridPool = FindObjectOfType<GridPool>();
        }

        #endregion

        // Start is called before the first frame update
        void Start()
        {
            // Handlers are attached in Start, so GridInput and Grid must be on _gridGameObject by
            // then, and events raised before the first frame go unanimated.
            _gridGameObject.GetComponent<GridInput>().takeItem += TakeItemToHand;
            _gridGameObject.GetComponent<GridInput>().placeItem += PlaceItemFromHand;

            _gridGameObject.GetComponent<Grid>().RemoveItemEvent += RemoveItemTo;

            // animation
            _gridGameObject.GetComponent<Grid>().FadeItemEvent += FadeItemTo;
            _gridGameObject.GetComponent<Grid>().FadeItemFromSpawnEvent += FadeItemFromSpawnTo;
            _gridGameObject.GetComponent<Grid>().ConvertItemEvent += ConvertItem;
        }

        /// <summary>
        /// Анимация окончания игры
        /// </summary>
        /// <param name="gridItems"></param>
        public void GameOverAnimation(GridItem[,] gridItems)
        {
            int iter = 0;
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {
                    // Copies are needed because the lambdas run later, when the shared loop
                    // variables i and j have reached the array lengths and would index out of
                    // range.
                    int x = i;
                    int y = j;
                    // Items pulse one after another, 0.1s apart, walking the second index fastest;
                    // a 3x3 grid starts its pulses at 0, 0.1 … 0.8s.
                    DOVirtual.DelayedCall(0.1f * iter, () =>
                    {
                        ZoomPlusAnimation(gridItems[x, y].transform, 1.3f);
                    });
                    iter++;
                }
            }
        }

        /// <summary>
        /// Creates a tinted halo sprite that the caller parents to an item; the scale is reset
        /// because pooled instances can be reused, and sortingOrder -3 draws it behind sprites with
        /// a higher order.
        /// </summary>
        private GameObject CreateRoundCopyOfGridItemGameObject(Color color)
        {
            var spawnedRoundObject = TrashMan.spawn(this._griditemRoundGameObject, Vector3.zero, Quaternion.identity);
            spawnedRoundObject.transform.localScale = Vector3.one;
            SpriteRenderer spriteRend = spawnedRoundObject.GetComponent<SpriteRenderer>();
            spriteRend.sortingOrder = -3;
            spriteRend.color = color;
            return spawnedRoundObject;
        }

        #region FadeFromSpawn
        private void FadeItemFromSpawnTo(Vector2 spawnPositionVector2, GridItem fadeGridItem, int deltaY, int beforeY)
        {
            // Stops any running fall before restarting the item at the spawn point, hidden and at
            // zero scale.
            fadeGridItem.KillFadeTweens();
            fadeGridItem.gameObject.SetActive(false);
            fadeGridItem.transform.position = spawnPositionVector2;
            fadeGridItem.transform.localScale = Vector3.zero;
            fadeGridItem.transform.DOScale(1, 0.01f);
            
            // The target is read from the item's current grid coordinates, so the grid must
            // already have moved the item to its destination cell before raising the event.
            Vector2 toPosition = _gridGameObject.GetComponent<IGridEvents>().GetGridItemPositions()[fadeGridItem.GridPositionIntVector2.x, fadeGridItem.GridPositionIntVector2.y];

            // Example with _gridItemSpeed 0.3, beforeY 2 and deltaY 3: the item appears and starts
            // moving at 0.61s, travels 0.9s, and becomes matchable at 1.31s, 0.2s before it lands.
            var beforeTime = (_gridItemSpeed * beforeY) + 0.01f; 
            var moveTime = _gridItemSpeed * deltaY;

            var sequence = DOTween.Sequence()
                .InsertCallback(beforeTime, () =>
                {
                    fadeGridItem.gameObject.SetActive(true);
                })
                .Insert(beforeTime, fadeGridItem.transform.DOMove(toPosition, moveTime))
                .InsertCallback(beforeTime + moveTime - 0.2f, () =>
                {
                    fadeGridItem.IsAvailableToMatch = true;
                });

            // Kept on the item so the next spawn or fall can stop it.
            fadeGridItem.FadeFromSpawnSequence = sequence;
        }

        private float GetMoveTime(float y)
        {
            // Duration for falling from row y to one past the last row: with 8 rows, y=3 gives 0.3
            // × 6 = 1.8s.
            return _gridItemSpeed * (_gridGameObject
                .GetComponent<IGridEvents>()
                .GetGridItemPositions().GetLength(1) - y + 1);
        }

        private float GetMoveTime(float y, float moveToY)
        {
            // The +1 keeps a zero-distance move from taking no time: y=1 to moveToY=4 gives 0.3 ×
            // 4 = 1.2s, and y equal to moveToY gives 0.3s.
            return _gridItemSpeed * (Math.Abs(moveToY - y) + 1);
        }

        #endregion

        #region ConvertItem

        private void ConvertItem(GridItem gridItem)
        {
            // Kills tweens registered with the GridItem component as target or id.
            DOTween.Kill(gridItem);

            // Completing rather than just killing the take sequence runs its OnComplete, which
            // despawns that sequence's halo.
            if (gridItem.TakeItemSequence != null && gridItem.TakeItemSequence.IsPlaying())
                gridItem.TakeItemSequence.Kill(true);

            // анимация сбора звездочки, если gridItem имеет звезду
            this.CollectStars(gridItem);

            this.ZoomPlusAnimation(gridItem.transform, 1.1f);

            // The halo uses the current skin's colour for this number at 30% opacity.
            var rColor = PririRix.TwoForTwo.ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(gridItem.Number).MainColor;
            rColor.a = 0.3f;

            GameObject spawnedRoundObject = this.CreateRoundCopyOfGridItemGameObject(rColor);
            spawnedRoundObject.transform.SetParent(gridItem.transform, false);
            this.ZoomPlusAnimation(spawnedRoundObject.transform, 1.2f);

            // The halo is despawned at 0.26s, before its 0.3s scale-up to 1.2 peaks.
            StartCoroutine(this.RemoveAfterDelay(spawnedRoundObject, 0.26f));
        } 
        #endregion

        #region FadeItemTo

        private void FadeItemTo(GridItem gridItem, int endY, bool resetItem)
        {
            gridItem.KillFadeTweens();

            // The item falls within its own column, from its current grid row to endY.
            int x = gridItem.GridPositionIntVector2.x;
            Vector2 endPos = _gridGameObject.GetComponent<IGridEvents>().GetGridItemPositions()[x, endY];

            int matrixStartY = gridItem.GridPositionIntVector2.y;
            gridItem.FadeToSequence = DOTween.Sequence()
                .Append(gridItem.transform.DOMove(endPos, GetMoveTime(matrixStartY, endY)));
        } 
        #endregion

        #region RemoveItemTo

        private void RemoveItemTo(GridItem gridItemGameObject, GridItem removeToGameObject)
        {
            // Both the removed item and its destination are kept out of matching while the removed
            // one shrinks and flies over.
            gridItemGameObject.IsAvailableToMatch = false;
            if (removeToGameObject != null)
            {
                removeToGameObject.IsAvailableToMatch = false;
            }

            // анимация сбора звездочки, если gridItem имеет звезду
            this.CollectStars(gridItemGameObject);

            // The shrink takes 0.32s while the move and the re-enable below take 0.3s.
            this.ZoomToZeroAnimation(gridItemGameObject.transform);

            // With no destination the item only shrinks where it stands.
            if (removeToGameObject != null)
            {
                gridItemGameObject.transform.DOMove(removeToGameObject.transform.position, 0.3f);
            }

            DOVirtual.DelayedCall(0.3f, () =>
            {
                gridItemGameObject.GetComponent<GridItem>().IsAvailableToMatch = true;

                if (removeToGameObject != null)
                {
                    removeToGameObject.GetComponent<GridItem>().IsAvailableToMatch = true;
                }
            });
        } 
        #endregion

        private void CollectStars(GridItem gridItem)
        {
            // Only items carrying a star spawn a flying star; others return without effect.
            if (gridItem.Star == true)
            {
                var starGridObject = TrashMan.spawn(this._starGameObject);
                starGridObject.transform.position = gridItem.StarGameObject.transform.position;

                // Scale track: grows to 0.2 in 0.1s, holds for 0.3s, then settles to 0.15 in 0.1s,
                // 0.5s in all.
                DOTween.Sequence()
                    .Append(starGridObject.transform.DOScale(0.2f, 0.1f))
                    .Append(starGridObject.transform.DOScale(0.2f, 0.3f))
                    .Append(starGridObject.transform.DOScale(0.15f, 0.1f));

                DOTween.Sequence()
                    .Append(starGridObject.transform.DOMove(starGridObject.transform.position - new Vector3(1, -1, 0), 0.5f))
                    .SetEase(Ease.OutSine)
                    .Append(starGridObject.transform.DOMove(this.topStarIcon.transform.position, 0.5f))
                    .OnComplete(() =>
                    {
                        // The star goes back to the pool only when it reaches the icon.
                        TrashMan.despawn(starGridObject);
                    });
            }
        }

        private void RemoveAfterDelay(GameObject removedGameObject)
        {
            TrashMan.despawn(removedGameObject);
        }

        #region TakeItemToHand

        private void TakeItemToHand(GridItem gridItem, int count)
        {
            // Uses the same skin colour lookup and 30% halo as ConvertItem.
            Color rColor = PririRix.TwoForTwo.ResourceManager.Instance.Skins.CurrentSkin.GetTemplateItem(gridItem.Number).MainColor;
            ZoomPlusAnimation(gridItem.transform);

            rColor.a = 0.3f;

            GameObject spawnedRoundObject = CreateRoundCopyOfGridItemGameObject(rColor);
            spawnedRoundObject.transform.SetParent(gridItem.transform, false);

            SpriteRenderer spriteRend = spawnedRoundObject.GetComponent<SpriteRenderer>();

            // The halo grows to 1.3 over 0.3s while fading out from 0.1s to 0.3s, then despawns;
            // storing the sequence lets ConvertItem finish it early.
            gridItem.TakeItemSequence = DOTween.Sequence()
                .Insert(0, spriteRend.transform.DOScale(1.3f, 0.3f))
                .Insert(0.1f, spriteRend.DOFade(0, 0.2f))
                .OnComplete(() =>
                {
                    TrashMan.despawn(spawnedRoundObject);
                });
        } 
        #endregion

        #region PlaceItemFromHand

        private void PlaceItemFromHand(GridItem gridItem, int count)
        {
            // Pulses the placed item to 1.05 and back to 1 over 0.6s.
            ZoomMinusAnimation(gridItem.transform);
        } 
        #endregion

        #region Common animations

        private void ZoomAndFadeAnimatiom(SpriteRenderer spriteRend)
        {
            DOTween.Sequence()
                .Insert(0, spriteRend.transform.DOScale(1.3f, 0.3f))
                .Insert(0.1f, spriteRend.DOFade(0, 0.2f));
        }

        private void ZoomPlusAnimation(Transform objectTransform)
        {
            // Each ZoomPlusAnimation overload scales to the peak and back to 1 in two equal legs,
            // 0.3s each unless time is given.
            DOTween.Sequence().Append(objectTransform.DOScale(1.05f, 0.3f)).Append(objectTransform.DOScale(1, 0.3f));
        }

        private void ZoomPlusAnimation(Transform objectTransform, float scale)
        {
            DOTween.Sequence().Append(objectTransform.DOScale(scale, 0.3f)).Append(objectTransform.DOScale(1, 0.3f));
        }
        private void ZoomPlusAnimation(Transform objectTransform, float scale, float time)
        {
            DOTween.Sequence().Append(objectTransform.DOScale(scale, time)).Append(objectTransform.DOScale(1, time));
        }

        private void ZoomMinusAnimation(Transform objectTransform)
        {
            DOTween.Sequence().Append(objectTransform.DOScale(1.05f, 0.3f)).Append(objectTransform.DOScale(1f, 0.3f));
        }

        private void ZoomMinusAnimation(Transform objectTransform, float scale)
        {
            DOTween.Sequence().Append(objectTransform.DOScale(scale, 0.3f)).Append(objectTransform.DOScale(1f, 0.3f));
        }

        private void ZoomToZeroAnimation(Transform objectTransform)
        {
            // Shrinks to nothing in 0.32s with no return, leaving the item invisible until
            // something rescales it.
            DOTween.Sequence().Append(objectTransform.DOScale(0, 0.32f));
        }

        private void MoveToAnimation(Transform objectTransform, Transform moveToTransform)
        {
            DOTween.Sequence().Append(objectTransform.DOMove(moveToTransform.position, 0.3f));
        }

        private void MoveToAnimation(Transform objectTransform, Vector2 positionVector2)
        {
            DOTween.Sequence().Append(objectTransform.DOMove(positionVector2, 0.3f));
        }

        private IEnumerator RemoveAfterDelay(GameObject removedGameObject, float delay)
        {
            // WaitForSeconds uses scaled time, so these delays stretch with Time.timeScale and
            // stop if this component's GameObject is disabled.
            yield return new WaitForSeconds(delay);
            TrashMan.despawn(removedGameObject);
        }
        private IEnumerator ActiveAfterDelay(GameObject activeGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            activeGameObject.SetActive(true);
        }
        private IEnumerator DisableAfterDelay(GameObject activeGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            activeGameObject.SetActive(false);
        }

        #endregion

    }
}
