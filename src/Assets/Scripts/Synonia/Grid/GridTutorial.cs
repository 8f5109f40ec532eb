/*
 * Runs a scripted grid tutorial: it clears the grid, fills it from a fixed number list after a
 * delay, optionally animates a pointing hand, and after each move decides whether to advance,
 * restart or wait. StartTutorial must be called first, since it resets the move and number
 * counters and schedules both the field generation and the hand animation. Each move is reported
 * through CheckTutorialIsComplite, which waits 0.3 seconds, then scans the grid for the target
 * number and checks for a forbidden state. Outcomes go to TutorialManagerEvents, which must be
 * assigned before a move is checked. Update shows or hides the hand around mouse presses.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Base;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridTutorial : MonoBehaviour
    {
        /// <summary>
        /// Index into _tutorialEventsList of the event read by StartMovingPointing.
        /// </summary>
        [SerializeField]
        private int _currentTutorialEvent;

        /// <summary>
        /// Position in the generated number list; StartTutorial resets it to 0, and
        /// GetNextNumberListCount and GetNextNumber advance it before reading.
        /// </summary>
        [SerializeField]
        private int _numberListCount;

        [SerializeField]
        private int[,] _startFieldArray;

        [SerializeField]
        private List<int> _generatedNumbersList =
            new List<int>();

        [SerializeField]
        private List<TutorialEvent> _tutorialEventsList =
            new List<TutorialEvent>();

        public List<int> GeneratedNumberList => _generatedNumbersList;

        /// <summary>
        /// Set by CompliteTutorial, or as soon as a move is reported while the hand exists; while
        /// it is true, Update keeps the hand hidden.
        /// </summary>
        [SerializeField]
        private bool _complite;

        /// <summary>
        /// When false, StartTutorial creates no hand, and moves are checked without one.
        /// </summary>
        [SerializeField]
        private bool _havePointing;

        [SerializeField]
        private int _currentMove;

        [SerializeField]
        private GameObject _pointingPrefabGameObject;

        /// <summary>
        /// StartTutorial reuses this hand while it exists, so the delayed animation is scheduled
        /// only when a new hand is created.
        /// </summary>
        private GameObject _pointingGameObject;

        private Sequence _pointingMoveSequence;

        [SerializeField]
        private int _numberToComplite;

        public int NumberToComplite => _numberToComplite;

        [SerializeField]
        private int _movesToComplite;

        public int MovesToComplite => _movesToComplite;

        /// <summary>
        /// On move number Move, if the cell at Position holds Number, the tutorial restarts even
        /// when the target number is present.
        /// </summary>
        [SerializeField]
        private CantBe _cantBe;

        public TutorialManager TutorialManagerEvents { get; set; }

        /// <summary>
        /// The delay is added to both fixed waits: with delay 1 the field appears after 1.5 s and
        /// the hand after 4.6 s.
        /// </summary>
        public void StartTutorial(float delay)
        {
            _complite = false;

            GetComponent<IGridEvents>().ClearField();
            _numberListCount = 0;
            _currentMove = 0;

            StartCoroutine(GenerateStartFieldAfterDelay(0.5f + delay));

            if (_havePointing)
            {
                if (!_pointingGameObject)
                {
                    _pointingGameObject = Instantiate(_pointingPrefabGameObject
                     );
                    _pointingGameObject.transform.SetParent(transform);

                    // The hand stays hidden until the delayed call shows it.
                    _pointingGameObject.SetActive(false);

                    DOVirtual.DelayedCall(3.5f + delay + 0.1f,
                     StartMovingPointing);
                }
            }
        }

        private void StartMovingPointing()
        {
            if (_pointingGameObject != null)
            {
                _pointingGameObject.SetActive(true);
            }

            if (GetComponent<Grid>() == null)
            {
                if (GetComponent<Grid>().GridItems == null)
                {
                    if (_tutorialEventsList == null)
                    {
                        DOVirtual.DelayedCall(3.5f,
                         StartMovingPointing);
                        return;
                    }

                    DOVirtual.DelayedCall(3.5f, StartMovingPointing);
                }
                else
                {
                    DOVirtual.DelayedCall(3.5f, StartMovingPointing);
                }
            }
            else
            {
                TutorialEvent tutorialEvent = _tutorialEventsList[
                    _currentTutorialEvent];
                IntVector2 intVector2 = tutorialEvent.StartPositionIntVector2;

                // With the offset added, start and end become (-1, -1, 8) and (2, -1, 8), a 3-unit
                // horizontal swipe.
                Vector3 startPosVector3 = new Vector3(-1.5f, 0,
                 0);
                Vector3 endPosVector3 = new Vector3(1.5f, 0,
                 0);
                Vector3 offsetVector3 = new Vector3(0.5f,
                 -1, 8);

                startPosVector3 +=
                    offsetVector3;
                endPosVector3 +=
                    offsetVector3;

                if (_pointingGameObject != null)
                {
                    _pointingGameObject.transform.position =
                     startPosVector3;

                    _pointingGameObject.transform.localScale =
                     new Vector3(1.3f, 1.3f, 1.3f);

                    // Each loop snaps the scale to 1.3, shrinks it to 1 over 0.5 s, then moves to
                    // start and to end for 1 s each, 2.5 s per loop. SetLoops(-1) repeats it
                    // forever, so the sequence is kept for Update to restart and CompliteTutorial
                    // to kill.
                    _pointingMoveSequence = DOTween.Sequence()
                     .Append(_pointingGameObject.transform.DOScale(1.3f, 0))
                     .Append(_pointingGameObject.transform.DOScale(1f, 0.5f))
                     .Append(_pointingGameObject.transform.DOMove(
                      startPosVector3, 1f))
                     .Append(_pointingGameObject.transform.DOMove(endPosVector3,
                     1f))
                     .SetLoops(-1);
                }
            }
        }

        public IEnumerator GenerateStartFieldAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            GetComponent<Grid>().GenerateStartField(_generatedNumbersList);
        }

        /// <summary>
        /// Wraps around: with three numbers, a count of 2 becomes 3, which resets it to 0, so the
        /// returned index stays inside the list.
        /// </summary>
        public int GetNextNumberListCount()
        {
            _numberListCount++;

            if (_numberListCount >= GeneratedNumberList.Count)
            {
                _numberListCount = 0;
            }

            return _numberListCount;
        }

        /// <summary>
        /// Unlike GetNextNumberListCount this does not wrap; past the end it returns 0 while the
        /// counter keeps growing. Right after StartTutorial, the first call returns the element at
        /// index 1.
        /// </summary>
        public int GetNextNumber()
        {
            _numberListCount++;

            if (_numberListCount >= GeneratedNumberList.Count)
            {
                return 0;
            }

            return GeneratedNumberList[_numberListCount];
        }

        /// <summary>
        /// The position argument is not read; any reported move hides the hand and sets _complite,
        /// which keeps Update from showing it again.
        /// </summary>
        public void CheckTutorialIsComplite(IntVector2 gridPositionIntVector2)
        {
            if (_pointingGameObject)
            {
                _complite = true;
                _pointingGameObject.SetActive(false);
            }

            // The grid is checked as it stands 0.3 s after the move is reported.
            StartCoroutine(CheckTutorialIsCompliteAfterDelay(0.3f));
        }

        public IEnumerator CheckTutorialIsCompliteAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Counted before the checks, so the first reported move is move 1 when compared with
            // _cantBe.Move and _movesToComplite.
            _currentMove++;

            bool tutorialComplite = false;
            bool cantBe = false;

            for (int i = 0; i < GetComponent<Grid>().GridItems.GetLength(0);
             i++)
            {
                for (int j = 0; j <
                 GetComponent<Grid>().GridItems.GetLength(1); j++)
                {
                    if (GetComponent<Grid>().GridItems[i, j] == null)
                    {
                        continue;
                    }

                    // The break leaves only the inner loop; later rows are still scanned, but the
                    // flag stays true.
                    if (GetComponent<Grid>().GridItems[i,
                     j].GetComponent<GridItem>().Number == _numberToComplite)
                    {
                        tutorialComplite = true;
                        break;
                    }
                }
            }

            if (_cantBe.Move == _currentMove)
            {
                if (GetComponent<Grid>().GridItems[_cantBe.Position.x,
                 _cantBe.Position.y] != null &&
                 GetComponent<Grid>().GridItems[_cantBe.Position.x,
                 _cantBe.Position.y].GetComponent<GridItem>().Number ==
                 _cantBe.Number)
                {
                    cantBe = true;
                }
            }

            // A forbidden state restarts first, reaching the target completes next, and hitting
            // the move limit restarts last; otherwise the tutorial waits for another move.
            if (cantBe)
            {
                RestartTutorial();
            }
            else if (tutorialComplite)
            {
                CompliteTutorial();
            }
            else if (_currentMove >= _movesToComplite)
            {
                RestartTutorial();
            }
        }

        private void RestartTutorial()
        {
            TutorialManagerEvents.RestartTutorial();
        }

        private void CompliteTutorial()
        {
            _complite = true;

            // The hand's sequence loops forever, so it is ended with the hand.
            _pointingMoveSequence.Kill();

            // With the hand destroyed, the next StartTutorial builds a fresh one and schedules its
            // animation again.
            Destroy(_pointingGameObject);

            TutorialManagerEvents.NextTutorial();
        }

        private void Update()
        {
            if (_pointingGameObject)
            {
                // Pressing hides the hand; releasing shows it and restarts the swipe from the
                // beginning, unless the tutorial is marked complete.
                if (Input.GetMouseButtonDown(0) || _complite)
                {
                    _pointingGameObject.SetActive(false);
                }

                if (Input.GetMouseButtonUp(0) && !_complite)
                {
                    _pointingGameObject.SetActive(true);

                    _pointingMoveSequence.Restart();
                }
            }
        }
    }
}
