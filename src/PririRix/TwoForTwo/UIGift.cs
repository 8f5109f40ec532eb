/*
 * Runs a gift popup in two phases: clicking the closed gift, while the gift is available, shakes
 * and grows its icon, fades it out and reveals a rewarded panel showing the received star count.
 * From that panel the player may watch one rewarded video, which calls the gift's Reward, or
 * confirm, which schedules the gift's use, flies a star sprite to the top star icon and returns
 * the game to its previous state. Two flags carry progress across re-enables, and only confirming
 * resets both.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Assets.Scripts.Synonia;

namespace PririRix.TwoForTwo
{
    public class UIGift : UIPopup
    {
        [SerializeField] private GameManager game;
        [SerializeField] private Assets.Scripts.Synonia.Data.SoundManager sound;
        [Header("GIFT")]
        [SerializeField] private CanvasGroup gift;
        [SerializeField] private RectTransform giftIcon;
        [Header("REWARDED")]
        [SerializeField] private CanvasGroup rewarded;
        [SerializeField] private ParticleSystem boom;
        [SerializeField] private Text rewardedStars;
        [SerializeField] private Button rwdBtn;
        [SerializeField] private Button getBtn;

        [SerializeField] private GameObject animStarGameObject;
        [SerializeField] private RectTransform topStarIcon;

        private ResourceManager rm;
        /// <summary>
        /// Set once opening starts; while true, OnEnable keeps the current panels and ClickGetGift
        /// ignores further clicks.
        /// </summary>
        private bool isAlreadyClickOpenGift;
        /// <summary>
        /// Set after a completed video so that reopening the popup keeps the video button disabled.
        /// </summary>
        private bool isAlreadyReward;

        private void Awake()
        {
            // Cached here, so the click handlers depend on Awake having run first.
            rm = ResourceManager.Instance;
        }

        private void OnEnable()
        {
            // Shows the closed gift only when opening has not begun; otherwise a reopened popup
            // keeps showing the rewarded panel.
            if (!isAlreadyClickOpenGift)
            {
                rewarded.gameObject.SetActive(false);
                gift.alpha = 1f;
                gift.gameObject.SetActive(true);
            }

            if (!isAlreadyReward)
            {
                rwdBtn.interactable = PublishingService.Instance.IsRewardedVideoReady();
                // The impression is counted here only when the rewarded panel is already visible
                // on reopening; its first showing is counted when the opening animation completes.
                if (PublishingService.Instance.IsRewardedVideoReady() && rewarded.gameObject.activeSelf)
                {
                    GameAnalytics.Instance.TrackRVImpression("GIFT");
                    DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "gift window", "add 20 coins");
                }
            }
            else rwdBtn.interactable = false;

            GameAnalytics.Instance.TrackGiftPopupOpened();
        }

        public void ClickGetGift()
        {
            if (!isAlreadyClickOpenGift && rm.Gift.IsAvailable)
            {
                isAlreadyClickOpenGift = true;
                // The callback is empty because the switch to the rewarded panel happens in the
                // sequence's own completion handler.
                AnimOpenGift(() => { });
            }
        }

        public void ClickOk()
        {
            // Taps outside the Gift state do nothing, and ChangePrevGameState leaves that state,
            // so a second tap cannot collect again.
            if(game.GetGameState().state == State.Gift)
            {
                // Gift.Use runs half a second later through DOTween's timer, while the star flight
                // starts at once.
                DOVirtual.DelayedCall(0.5f, rm.Gift.Use);
                AnimCollectStars();
                game.ChangePrevGameState();
                isAlreadyClickOpenGift = false;
                isAlreadyReward = false;
                GameAnalytics.Instance.TrackGiftCoinsCollected();
            }
        }

        public void ClickRwd()
        {
            // The ad's readiness is checked again because it can change after OnEnable set the
            // button's state.
            if (rwdBtn.interactable && PublishingService.Instance.IsRewardedVideoReady())
            {
                GameAnalytics.Instance.TrackRV("GIFT");
                DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "gift window", "add 20 coins");
                PublishingService.Instance.ShowRewardedVideo(delegate (bool isComplete)
                {
                    // Only a completed video applies the reward, and the label is refreshed from
                    // the updated ReceivedStars.
                    if (isComplete)
                    {
                        rm.Gift.Reward();
                        rewardedStars.text = rm.Gift.ReceivedStars.ToString();
                        sound.PlaySound("MatchNewNumber");
                        isAlreadyReward = true;

                        GameAnalytics.Instance.TrackRVComplete("GIFT");
                        GameAnalytics.Instance.TrackGiftOneMoreClick();
                        DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "gift window", "add 20 coins");
                    }
                });
                // The button is disabled whatever the outcome, so an incomplete video leaves it
                // off until the next OnEnable.
                rwdBtn.interactable = false;
            }
        }
        private void AnimOpenGift(Action afterCompleted)
        {
            // Thirteen rotations (0.1s, then twelve of 0.2s) last 2.5s and swing from ±1 to ±12
            // degrees before settling at 0. The scale to 1.1 spans the same 2.5s, and the fade
            // inserted at 2.4s for 0.1s ends with it.
            DOTween.Sequence()
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 1), 0.1f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -1), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 3), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -3), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 5), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -5), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 7), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -7), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 9), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -9), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 12), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, -12), 0.2f))
                .Append(giftIcon.DOLocalRotate(new Vector3(0, 0, 0), 0.2f))
                .Insert(0f, giftIcon.DOScale(1.1f, 2.5f))
                .Insert(2.4f, gift.DOFade(0, 0.1f))
                .OnComplete(delegate 
                {
                    rewardedStars.text = rm.Gift.ReceivedStars.ToString();
                    gift.gameObject.SetActive(false);
                    rewarded.alpha = 1f;
                    rewarded.gameObject.SetActive(true);
                    boom.Play();
                    sound.PlaySound("MatchNewNumber");

                    // The get button stays hidden for two seconds after the reveal.
                    getBtn.gameObject.SetActive(false);
                    DOVirtual.DelayedCall(2f, ()=> getBtn.gameObject.SetActive(true));

                    if (PublishingService.Instance.IsRewardedVideoReady() && rewarded.gameObject.activeSelf)
                    {
                        GameAnalytics.Instance.TrackRVImpression("GIFT");
                        DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "gift window", "add 20 coins");
                    }
                    afterCompleted?.Invoke();
                });
        }

        private void AnimCollectStars()
        {
            // The sprite comes from TrashMan's spawn and is handed back by despawn when its flight
            // ends.
            var starGridObject = TrashMan.spawn(animStarGameObject);
            starGridObject.transform.position = Vector3.zero;

            // The sprite grows to 0.2 in 0.1s, holds for 0.3s, then shrinks to 0.15 in 0.1s, which
            // lasts as long as the first move.
            DOTween.Sequence()
                .Append(starGridObject.transform.DOScale(0.2f, 0.1f))
                .Append(starGridObject.transform.DOScale(0.2f, 0.3f))
                .Append(starGridObject.transform.DOScale(0.15f, 0.1f));

            // Subtracting (1, -1, 0) from the origin gives (-1, 1, 0), so the sprite moves up-left
            // for 0.5s, then to the top star icon for 0.5s. The ease applies to the whole
            // sequence.
            DOTween.Sequence()
                .Append(starGridObject.transform.DOMove(starGridObject.transform.position - new Vector3(1f, -1, 0), 0.5f))
                .SetEase(Ease.OutSine)
                .Append(starGridObject.transform.DOMove(topStarIcon.transform.position, 0.5f))
                .OnComplete(() => TrashMan.despawn(starGridObject));
        }
    }
}
