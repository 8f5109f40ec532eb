/*
 * Plays the startup intro with DOTween. At Awake it stores each listed UI element's anchored
 * position and pushes the element off-screen, offset toward the side it should enter from.
 * AnimStartup then shows the logo panel, schedules the game launch, and starts staggered slides
 * that return each element to its stored position. ShowUI instead snaps every element into place
 * with no animation. While enabled, it also listens for newly generated missions; for mission id 0
 * it slides the sixth element back in and switches the game to the Missions state.
 */
using UnityEngine;
using PririRix.TwoForTwo;
using DG.Tweening;
using System.Collections.Generic;

namespace Assets.Scripts.Synonia.Data
{
    public class StartupManager : MonoBehaviour
    {
        [SerializeField]
        GameObject _logoPanelGameObject;

        [SerializeField]
        float _logoDelay;

        [SerializeField]
        float _showUIDelay;

        [SerializeField]
        float _logoHideDelay;

        [SerializeField]
        List<UiShowObject> _uiShowObjects;

        [SerializeField]
        float _uiPaddig;

        [SerializeField]
        float _uiDelay;

        [SerializeField]
        RectTransform powerUpTopPanel;

        [SerializeField]
        GameManager game;

        void Awake ()
        {
            GenerateUiStartPositions ();
        }

        void OnEnable ()
        {
            ResourceManager.Instance.Mission.CurrentMission.OnNewGenerated += Mission_OnNewGenerated;
        }

        void OnDisable ()
        {
            if (!ResourceManager.IsNull) {
                ResourceManager.Instance.Mission.CurrentMission.OnNewGenerated -= Mission_OnNewGenerated;
            }
        }

        public void GenerateUiStartPositions ()
        {
            foreach (var uiShowObject in _uiShowObjects) {
                uiShowObject.StartPositionVector3 = uiShowObject.GameObject.GetComponent<RectTransform> ().anchoredPosition;
                var padding = GetPaddingVector3 (uiShowObject);
                uiShowObject.GameObject.GetComponent<RectTransform> ().anchoredPosition = uiShowObject.StartPositionVector3 - padding;
            }

            // The panel waits at y 206 until AnimShowUI or ShowUI moves it to y -96.
            powerUpTopPanel.anchoredPosition = new Vector2 (0, 206);
        }

        /// <summary>
        /// The caller subtracts this padding from the start position. With Left, padding 300 and
        /// start x 50, the element is hidden at x -250 and enters moving right. Top uses negative
        /// y, so that element starts above its spot.
        /// </summary>
        Vector3 GetPaddingVector3 (UiShowObject uiShowObject)
        {
            var padding = new Vector3 ();
            if (uiShowObject.PositionFrom == UiShowObject.From.Left) {
                padding.x = _uiPaddig;
            }
            else if (uiShowObject.PositionFrom == UiShowObject.From.Right) {
                padding.x = -_uiPaddig;
            }
            else if (uiShowObject.PositionFrom == UiShowObject.From.Top) {
                padding.y = -_uiPaddig;
            }
            else if (uiShowObject.PositionFrom == UiShowObject.From.Bot) {
                padding.y = _uiPaddig;
            }

            return padding;
        }

        public void AnimStartup ()
        {
            _logoPanelGameObject.SetActive (true);
            // Both timers count from the end of the 0.5 s wait. With _logoDelay 1 and
            // _logoHideDelay 2, the launch fires at 3.5 s, and the UI starts at 0.5 +
            // _showUIDelay.
            DOVirtual.DelayedCall (0.5f, () => {
                DOVirtual.DelayedCall (_logoDelay, () => {
                    DOVirtual.DelayedCall (_logoHideDelay, game.LaunchGameAfterAnimLogo);
                });

                DOVirtual.DelayedCall (_showUIDelay, AnimShowUI);
            });
        }

        public void AnimShowUI ()
        {
            // Element i, counting from 0, starts at (i+1) * _uiDelay, so with 0.2 the third
            // element starts at 0.6 s.
            var delay = _uiDelay;
            foreach (var uiElement in _uiShowObjects) {
                var showObject = uiElement;
                DOVirtual.DelayedCall (delay, () => ShowUiElement (showObject));
                delay += _uiDelay;
            }

            powerUpTopPanel.DOAnchorPosY (-96, 0.5f).SetDelay (3.8f);
        }

        public void ShowUI ()
        {

            foreach (UiShowObject uiShowObject in _uiShowObjects) {
                uiShowObject.GameObject.GetComponent<RectTransform> ().anchoredPosition = uiShowObject.StartPositionVector3;
            }

            powerUpTopPanel.anchoredPosition = new Vector2 (powerUpTopPanel.anchoredPosition.x, -96);
        }

        void ShowUiElement (UiShowObject uiShowObject)
        {
            uiShowObject.GameObject.GetComponent<RectTransform> ().DOAnchorPos (uiShowObject.StartPositionVector3, 1f).SetEase (Ease.Linear, 2);
        }

        void Mission_OnNewGenerated (Mission mission)
        {
            if (mission.Id == 0) {
                // Index 5 requires at least six entries. The element is reset to its hidden spot
                // first, so the slide always starts from off-screen.
                _uiShowObjects[5].GameObject.GetComponent<RectTransform> ().anchoredPosition = _uiShowObjects[5].StartPositionVector3 - GetPaddingVector3 (_uiShowObjects[5]);
                _uiShowObjects[5].GameObject.transform.parent.gameObject.SetActive (true);
                ShowUiElement (_uiShowObjects[5]);
                game.SetGameState (new StateEntity (State.Missions));
            }
        }
    }
}
