/*
 * Tracks which challenge the player is on and how many challenges are unlocked, and keeps both in
 * PlayerPrefs so they survive restarts. Gameplay code reports events through VerificationFinish.
 * It checks each report against the current challenge's type and its X and Y values. On success it
 * unlocks the next challenge if the current one is the newest open one, then raises
 * OnFinishChallenge. CompleteCurrentChallenge and ResetAllChallenges change the unlock count
 * directly. The saved values are loaded in Awake; before that, both fields are zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using System;

namespace PririRix.TwoForTwo
{
    public class ChallengesManager : MonoBehaviour
    {
        /// <summary>
        /// These are PlayerPrefs keys, so renaming either string makes previously saved progress
        /// unreadable.
        /// </summary>
        private const string COUNT_OPEN_CHALLENGES = "CHALLENGES_COUNT_OPEN_CHALLENGES";
        private const string CURRENT_LEVEL_ID = "CHALLENGES_CURRENT_LEVEL_ID";

        [SerializeField]
        private Challenge[] challenges;

        private int currentChallengeId;
        private int countOpenChallenges;

        private void Awake()
        {
            // The defaults give a fresh install one unlocked challenge and select index 0.
            countOpenChallenges = PlayerPrefs.GetInt(COUNT_OPEN_CHALLENGES, 1);
            currentChallengeId = PlayerPrefs.GetInt(CURRENT_LEVEL_ID, 0);
        }

        public int CurrentChallengeId
        {
            get
            {
                return currentChallengeId;
            }
            set
            {
                // The value is saved immediately. Callers must keep it within the challenges
                // array, because CurrentChallenge indexes the array directly.
                currentChallengeId = value;
                PlayerPrefs.SetInt(CURRENT_LEVEL_ID, currentChallengeId);
            }
        }

        public Challenge CurrentChallenge { get { return challenges[currentChallengeId]; } }
        public int CountOpenChallenges { get { return countOpenChallenges; } }
        public int CurrentChallengeIdForView { get { return currentChallengeId + 1; } }
        /// <summary>
        /// This is the position within a block of 15, computed as id modulo 15 with integer
        /// division: for id 32, 32/15 is 2, and 32 - 30 gives 2.
        /// </summary>
        public int CurrentChallengeIdInSection { get { return currentChallengeId - ((currentChallengeId/15) * 15); } }

        public event Action OnFinishChallenge;

        public void ResetAllChallenges()
        {
            // Only the unlock count goes back to one; the saved current challenge id is left as it
            // was.
            countOpenChallenges = 1;
            PlayerPrefs.SetInt(COUNT_OPEN_CHALLENGES, countOpenChallenges);
        }

        /// <summary>
        /// Reports whose kind does not match the current challenge type do nothing. variable is the
        /// reached number for the reach-X types. list must be passed for
        /// ConnectXAmountOfYNumberInOneMove and grid for MoveDownNumberX, since those branches use
        /// them without a null check.
        /// </summary>
        public void VerificationFinish(ChallengesTypeVerification type, int variable, List<GridItem> list = null, Grid grid = null)
        {
            switch (type)
            {
                case ChallengesTypeVerification.MatchDot:
                    if (CurrentChallenge.Type == ChallengeType.ReachNumberX ||
                        CurrentChallenge.Type == ChallengeType.ReachNumberXInYMoves ||
                        CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds)
                    {
                        if (variable >= CurrentChallenge.X)
                        {
                            // A challenge is unlocked only when the one just won is the newest
                            // open one. With 3 open, finishing id 2 raises the count to 4, while
                            // replaying id 0 leaves it at 3. The event fires either way.
                            if (currentChallengeId + 1 == countOpenChallenges)
                            {
                                countOpenChallenges++;
                                PlayerPrefs.SetInt(COUNT_OPEN_CHALLENGES, countOpenChallenges);
                            }
                            
                            if (OnFinishChallenge != null)
                                OnFinishChallenge();
                        }
                    }
                    else if (CurrentChallenge.Type == ChallengeType.ConnectXAmountOfYNumberInOneMove)
                    {
                        // Counts the connected tiles whose Number equals Y; the challenge succeeds
                        // when at least X of them match.
                        int number = 0;
                        for (int i = 0; i < list.Count; i++)
                            if (list[i].Number == CurrentChallenge.Y)
                                number++;

                        if (number >= CurrentChallenge.X)
                        {
                            if (currentChallengeId + 1 == countOpenChallenges)
                            {
                                countOpenChallenges++;
                                PlayerPrefs.SetInt(COUNT_OPEN_CHALLENGES, countOpenChallenges);
                            }

                            if (OnFinishChallenge != null)
                                OnFinishChallenge();
                        }
                    }
                    else if (CurrentChallenge.Type == ChallengeType.MoveDownNumberX)
                    {
                        // The grid is read after a 0.5 second delay, and the true argument makes
                        // that delay ignore Time.timeScale. CurrentChallenge is read inside the
                        // callback, so it reflects the id at that moment, not at the time of the
                        // call.
                        DOVirtual.DelayedCall(0.5f, () =>
                        {
                            for (int i = 0; i < grid.GridItems.GetLength(0); i++)
                            {
                                for (int j = 0; j < grid.GridItems.GetLength(1); j++)
                                {
                                    // Succeeds on the first cell found that holds X and has second
                                    // index 0.
                                    if (grid.GridItems[i, j].Number == CurrentChallenge.X && j == 0)
                                    {
                                        if (currentChallengeId + 1 == countOpenChallenges)
                                        {
                                            countOpenChallenges++;
                                            PlayerPrefs.SetInt(COUNT_OPEN_CHALLENGES, countOpenChallenges);
                                        }

                                        if (OnFinishChallenge != null)
                                            OnFinishChallenge();
                                        // One tile down finishes the challenge once.
                                        return;
                                    }
                                }
                            }
                        }, true);
                    }
                    break;
                case ChallengesTypeVerification.JamBoard:
                    // A jam report finishes any of the three jam types without checking X.
                    if (CurrentChallenge.Type == ChallengeType.JamBoard ||
                        CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves ||
                        CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)
                    {
                        if (currentChallengeId + 1 == countOpenChallenges)
                        {
                            countOpenChallenges++;
                            PlayerPrefs.SetInt(COUNT_OPEN_CHALLENGES, countOpenChallenges);
                        }

                        if (OnFinishChallenge != null)
                            OnFinishChallenge();
                    }
                    break;
            }
        }

        public void CompleteCurrentChallenge()
        {
            // Unlike VerificationFinish, this increments without checking whether the current
            // challenge is the newest open one.
            countOpenChallenges++;

            PlayerPrefs.SetInt(COUNT_OPEN_CHALLENGES, countOpenChallenges);

            if (OnFinishChallenge != null)
                OnFinishChallenge();
        }
    }
}
