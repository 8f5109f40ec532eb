/*
 * Keeps the player's lasting values in PlayerPrefs and mirrors them in fields, so every setter
 * writes through and most raise an event. Awake collects the sibling managers, makes the three
 * power-ups, loads the stored values and the per-mode records, and builds the
 * GameEnvironmentManager for the saved mode. The score, timer and move counters read and write
 * that environment, which is replaced whenever the mode changes, and records live in dictionaries
 * keyed by mode name.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Synonia;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// The game's state: stars, scores and records per mode, settings flags, the round values of
    /// the current mode and the managers on the same GameObject. Its Awake must run before the
    /// other managers' Awake, since they read it there, so it is the first component.
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// PlayerPrefs keys; the two ending in an underscore get the mode name appended, for
        /// example BEST_SCORE_m5x5, and renaming any key loses its stored value.
        /// </summary>
        private const string KeyStars = "STARS";
        private const string KeyBestScore = "BEST_SCORE_";
        private const string KeyBestCellNum = "BEST_CELL_NUM_";
        private const string KeyStartCount = "START_COUNT";
        private const string KeyRateUsValue = "RATE_US_VALUE";
        private const string KeyIsNoAds = "IS_NO_ADS";
        private const string KeyCurrentGameMode = "CURRENT_GAME_MODE";

        /// <summary>
        /// Set in the Inspector; the Skins property only returns it.
        /// </summary>
        [SerializeField] private Skins skins;

        public event Action<int> OnChangeStars;
        public event Action<int> OnChangeScore;
        public event Action<int, GameMode> OnChangeBestScore;
        public event Action<bool> OnChangeIsNoAds;
        public event Action<int> OnUpdateTimerCountdownMode;
        public event Action<int> OnUpdateCountMovesMode;

        private int stars;
        private int startCount;
        private int rateUsValue;
        private bool isNoAds;
        private GameMode currentGameMode;
        private GameEnvironmentManager gameEnvironment;

        private void Awake()
        {
            Challenges = GetComponent<ChallengesManager>();
            Mission = GetComponent<MissionsManager>();
            DailyQuest = GetComponent<DailyQuestManager>();
            Gift = GetComponent<GiftManager>();
            // Undo must be fetched before CreateGameEnvironment at the end of Awake, which calls
            // Undo.Init on it.
            Undo = GetComponent<UndoManager>();
            StarterPack = GetComponent<StarterPackManager>();

            X2PowerUp = new PowerUp(30, 10);
            HammerPowerUp = new PowerUp(20, 10);
            ShufflePowerUp = new PowerUp(10, 5);

            // Missing keys load as 0, so a first run starts with no stars, no starts, a zero rate
            // value and IsNoAds false.
            stars = PlayerPrefs.GetInt(KeyStars, 0);
            startCount = PlayerPrefs.GetInt(KeyStartCount, 0);
            rateUsValue = PlayerPrefs.GetInt(KeyRateUsValue, 0);
            // Stored as 1 or 0, as the IsNoAds setter writes it.
            isNoAds = PlayerPrefs.GetInt(KeyIsNoAds, 0) == 1;

            // Every mode has a key, because the records are read with the indexer.
            BestScores = new Dictionary<string, int>();
            BestCellNums = new Dictionary<string, int>();
            // Enum.GetValues covers every GameMode, so BestScore, BestCellNum and SetBestCellNum
            // never miss a key.
            foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
            {
                BestScores[mode.ToString()] = PlayerPrefs.GetInt(KeyBestScore + mode, 0);
                BestCellNums[mode.ToString()] = PlayerPrefs.GetInt(KeyBestCellNum + mode, 0);
            }

            // The saved int is cast back to GameMode; with nothing saved the game starts in m5x5.
            currentGameMode = (GameMode)PlayerPrefs.GetInt(KeyCurrentGameMode, (int)GameMode.m5x5);
            CreateGameEnvironment();
        }

        /// <summary>
        /// Nothing else builds the environment or hands it to the undo manager, which reads its
        /// undo count from it.
        /// </summary>
        private void CreateGameEnvironment()
        {
            gameEnvironment = new GameEnvironmentManager(currentGameMode);
            Undo.Init(gameEnvironment);
        }

        public ChallengesManager Challenges { get; private set; }
        public MissionsManager Mission { get; private set; }
        public DailyQuestManager DailyQuest { get; private set; }
        public GiftManager Gift { get; private set; }
        public UndoManager Undo { get; private set; }
        public StarterPackManager StarterPack { get; private set; }
        public GameEnvironmentManager GameEnvironment { get { return gameEnvironment; } }
        public Skins Skins { get { return skins; } }

        public PowerUp X2PowerUp { get; private set; }
        public PowerUp HammerPowerUp { get; private set; }
        public PowerUp ShufflePowerUp { get; private set; }

        public Dictionary<string, int> BestScores { get; private set; }
        public Dictionary<string, int> BestCellNums { get; private set; }
        /// <summary>
        /// Reads the record of the current mode, so the value follows CurrentGameMode.
        /// </summary>
        public int BestScore { get { return BestScores[currentGameMode.ToString()]; } }
        public int BestCellNum { get { return BestCellNums[currentGameMode.ToString()]; } }

        public int TotalBestScore
        {
            get
            {
                // Sums the best scores of all modes, zeros included.
                int total = 0;
                foreach (int score in BestScores.Values)
                {
                    total += score;
                }
                return total;
            }
        }

        /// <summary>
        /// One revive per round; not saved.
        /// </summary>
        public bool IsAlreadyRevive { get; set; }

        public GameMode CurrentGameMode
        {
            get { return currentGameMode; }
            set
            {
                // Setting the same mode does nothing, so the current environment and its round
                // values survive; a different mode is saved and gets a fresh environment, which
                // also re-inits Undo.
                if (currentGameMode != value)
                {
                    currentGameMode = value;
                    PlayerPrefs.SetInt(KeyCurrentGameMode, (int)currentGameMode);
                    CreateGameEnvironment();
                }
            }
        }

        public int Stars
        {
            get { return stars; }
            set
            {
                // No range check: any value, negative included, is stored and broadcast; rm.Stars
                // += 100 runs the getter and then this setter once.
                stars = value;
                PlayerPrefs.SetInt(KeyStars, stars);
                OnChangeStars?.Invoke(stars);
            }
        }

        public int StartCount
        {
            get { return startCount; }
            set
            {
                // Saved but raises no event, like RateUsValue.
                startCount = value;
                PlayerPrefs.SetInt(KeyStartCount, startCount);
            }
        }

        public int RateUsValue
        {
            get { return rateUsValue; }
            set
            {
                rateUsValue = value;
                PlayerPrefs.SetInt(KeyRateUsValue, rateUsValue);
            }
        }

        public bool IsNoAds
        {
            get { return isNoAds; }
            set
            {
                isNoAds = value;
                PlayerPrefs.SetInt(KeyIsNoAds, isNoAds ? 1 : 0);
                OnChangeIsNoAds?.Invoke(isNoAds);
            }
        }

        // The round values live in the saved environment of the current mode, so a saved board
        // resumes with them.
        public int CurrentScore
        {
            // Forwards to the current environment, so after a mode change it reads and writes the
            // new mode's score; CountdownModeTimer and CountMoves work the same way and announce
            // the new value.
            get { return gameEnvironment.Score; }
            set
            {
                gameEnvironment.Score = value;
                OnChangeScore?.Invoke(value);
            }
        }

        public int CountdownModeTimer
        {
            get { return gameEnvironment.CountdownModeTimer; }
            set
            {
                gameEnvironment.CountdownModeTimer = value;
                OnUpdateTimerCountdownMode?.Invoke(value);
            }
        }

        public int CountMoves
        {
            get { return gameEnvironment.CountMoves; }
            set
            {
                gameEnvironment.CountMoves = value;
                OnUpdateCountMovesMode?.Invoke(value);
            }
        }

        public bool IsFinishedGame
        {
            set { gameEnvironment.IsFinishedGame = value; }
        }

        public void SetBestScore(int score, GameMode mode)
        {
            // Overwrites without comparing, unlike SetBestCellNum, so the caller must check the
            // score is higher.
            BestScores[mode.ToString()] = score;
            PlayerPrefs.SetInt(KeyBestScore + mode, score);
            OnChangeBestScore?.Invoke(score, mode);
        }

        /// <summary>
        /// Called on every conversion, so only a higher tile is kept.
        /// </summary>
        public void SetBestCellNum(int number, GameMode mode)
        {
            // Strictly higher only: with a record of 64, another 64 writes nothing and 128 is
            // stored in the dictionary and PlayerPrefs; no event is raised.
            if (number > BestCellNums[mode.ToString()])
            {
                BestCellNums[mode.ToString()] = number;
                PlayerPrefs.SetInt(KeyBestCellNum + mode, number);
            }
        }
    }
}
