using System.Collections.Generic;
using PririRix.TwoForTwo;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// Runs the lessons one after another on the tutorial root, restarts a lesson the player
    /// failed, and hands back to GameManager after the last one.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        // Lesson boards (Grid + GridInput + GridMatch + GridSpawner + GridTutorial), children of
        // this root, in the order they are played.
        [SerializeField] private List<GridTutorial> _lessons = new List<GridTutorial>();
        [SerializeField] private GameObject _closeButtonGameObject;
        [SerializeField] private float _restartDelay = 0.5f;

        private int _currentLesson;

        public void StartTutorial(bool haveCloseButton)
        {
            // The first launch has no way out but finishing; a replay from the menu may be left.
            if (_closeButtonGameObject != null)
            {
                _closeButtonGameObject.SetActive(haveCloseButton);
            }

            StartLesson(0);
        }

        public void NextTutorial()
        {
            GridTutorial lesson = _lessons[_currentLesson];

            // StartCount stays 0 until EndTutorial, so it tells the intro from a replay.
            DeltaDNAAnalytics.Instance.TrackTutorialStepCompleted(ResourceManager.Instance,
                ResourceManager.Instance.StartCount == 0, _currentLesson + 1, lesson.name);

            if (_currentLesson + 1 < _lessons.Count)
            {
                StartLesson(_currentLesson + 1);
            }
            else
            {
                EndTutorial();
            }
        }

        public void RestartTutorial()
        {
            // The delay leaves the failed board on screen for a moment before it is rebuilt.
            _lessons[_currentLesson].StartTutorial(_restartDelay);
        }

        /// <summary>
        /// The close button: leaves the tutorial without playing the remaining lessons.
        /// </summary>
        public void ClickClose()
        {
            EndTutorial();
        }

        private void StartLesson(int index)
        {
            _currentLesson = index;

            // Only the lesson being played is shown; its board must be active before it starts,
            // because it builds the field in a coroutine.
            for (int i = 0; i < _lessons.Count; i++)
            {
                _lessons[i].gameObject.SetActive(i == index);
            }

            _lessons[index].TutorialManagerEvents = this;
            _lessons[index].StartTutorial(0f);
        }

        private void EndTutorial()
        {
            // GameManager hides this root, which stops the lesson's coroutines with it.
            FindObjectOfType<GameManager>().EndTutorial();
        }
    }
}
