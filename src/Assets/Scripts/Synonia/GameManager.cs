/*
 * Runs one game session of a grid-matching puzzle: first launch and tutorial, starting,
 * restarting, loading a saved board, reviving, and ending the game in each game mode. Other
 * scripts call the public methods, and those methods raise the events declared here. Every state
 * change goes through SetGameState, which also records the state in a seven-slot history used for
 * back navigation. Timed modes run a once-per-second countdown coroutine that starts on the first
 * match. Move-limited modes spend one move per match event. Counters, revive and finish flags live
 * on the ResourceManager singleton, shared with other scripts. Game over captures a screenshot,
 * plays an animation, and then offers a revive or shows an interstitial.
 */
using Assets.Base;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using PririRix.TwoForTwo;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Synonia
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField]
        private Grid.Grid gameGrid;

        [SerializeField]
        private GridMatch gameGridMatch;

        [SerializeField]
        private GridInput gameGridInput;

        [SerializeField]
        private StartupManager startupManager;

        [SerializeField]
        private GameObject _tutorialGameObject;

        [SerializeField]
        private GameObject _tutorialUIGameObject;

        [SerializeField]
        private GameObject _gameUIGameObject;

        [SerializeField]
        private GameObject _gameplayGameObject;

        [SerializeField]
        private GameObject _helpSystemGameObject;

        [SerializeField]
        private SoundManager soundManager;

        [SerializeField]
        private Purchaser purchaser;

        /// <summary>
        /// True from the moment a game-over path begins until Restart, Load, Revive,
        /// ContinueGameAfterNoMoreMoves or a return to the menu clears it. GameOver uses it to
        /// ignore repeated calls.
        /// </summary>
        public bool IsGameOver
        {
            get
            {
                return this.isGameOver;
            }
        }
        public bool IsSelectedNewSkin { get; internal set; }

        public event Action OnFinishedLaunch;

        public event Action OnRestartGame;

        public event Action OnReviveGame;

        public event Action OnStartCountdownTimer;

        public event Action OnMatchedItem;

        public event Action OnStartTakeItem;

        public event Action OnStartGame;

        public event Action OnLoadGame;

        /// <summary>
        /// Raised by SetGameState with the new state first and the replaced state second. The
        /// second argument is null or default before the first state is set.
        /// </summary>
        public event Action<StateEntity, StateEntity> OnChangeGameState;

        /// <summary>
        /// Why the game ended. NoMatchPath gets special handling only for jam-board challenges.
        /// NoMoves comes from the move counter reaching zero and TimeEnded from the countdown
        /// coroutine.
        /// </summary>
        public enum GameOverType
        {
            NoMatchPath,
            NoMoves,
            TimeEnded
        }

        private ResourceManager rm;

        private StateEntity gameState;

        /// <summary>
        /// State history with the newest entry at index 0. Entering Play resets every slot to Play,
        /// and ChangePrevGameState reads index 1.
        /// </summary>
        private StateEntity[] gsQueue;

        private bool isGameOver;

        /// <summary>
        /// Handle of the running countdown coroutine, or null when no countdown runs. Every stop
        /// site nulls it so a later match or OnHideShopStars can start a new one.
        /// </summary>
        private Coroutine countdownModeCoroutine;

        /// <summary>
        /// Set by the publishing service's music events. While true, the countdown loop keeps
        /// waiting but never decrements.
        /// </summary>
        private bool isDisableMusic;

        /// <summary>
        /// Time.time of the last SetGameState call. ChangePrevGameState uses it to ignore back
        /// requests that come less than 0.2 s later.
        /// </summary>
        private float timeOfSetGameState;

        /// <summary>
        /// Static so other scripts can read the latest capture. CreateScreenshot replaces it on
        /// every game over or challenge finish.
        /// </summary>
        public static Texture2D CurrTextureScreenshot;

        private void Awake()
        {
            // Only one touch is handled at a time, so only one finger can drag grid items.
            Input.multiTouchEnabled = false;
            Application.targetFrameRate = 60;

            // rm is set here because Awake runs before OnEnable, and OnEnable already dereferences
            // rm.Challenges.
            rm = ResourceManager.Instance;

            // States game queue method
            StateEntity startState = new StateEntity(State.Play);
            // All seven slots start as Play, so GetPrevGameState and the shifts always find an
            // entry even before any state change.
            gsQueue = new StateEntity[] { startState, startState, startState, startState, startState, startState, startState };
        }

        // Use this for initialization
        void Start()
        {
            // InitGame runs before this object subscribes to its own OnChangeGameState, so the
            // first Menu or Tutorial state set during startup does not reach
            // GameManager_OnChangeGameState.
            InitGame();
            PublishingService.Instance.OnEnableMusic += PublishingService_OnEnableMusic;
            PublishingService.Instance.OnDisableMusic += PublishingService_OnDisableMusic;
            OnChangeGameState += GameManager_OnChangeGameState;
        }

        /// <summary>
        /// Reacts to certain state changes. Entering Menu ends the current play for analytics and
        /// resets mission progress. Entering LoaderGrid stops the countdown and its tick sound.
        /// Entering Challenges while in challenge mode records the challenge as abandoned.
        /// </summary>
        private void GameManager_OnChangeGameState(StateEntity newEntity, StateEntity prevEntity)
        {
            if (newEntity.state == State.Menu)
            {
                // New Play Finished
                int powerups = rm.X2PowerUp.CountUse + rm.HammerPowerUp.CountUse + rm.ShufflePowerUp.CountUse;
                // The power-up count is the sum of the three power-ups' use counters. For example,
                // 2 doubler uses, 1 hammer use and 0 shuffles report 3.
                GameAnalytics.Instance.TrackNewPlayFinished(ResourceManager.Instance.CurrentGameMode, this.gameGridMatch.CurrMaxElement, powerups, rm.Undo.TotalCountUsed);

                if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
                {
                    DeltaDNAAnalytics.Instance.TrackChallengeAbandoned(ResourceManager.Instance, ResourceManager.Instance.Challenges.CurrentChallengeId);
                }
                else
                {
                    DeltaDNAAnalytics.Instance.TrackGameplayAbandoned(ResourceManager.Instance);
                }

                this.rm.Mission.ResetProgressAfterRestartGame();
                GameServicesIntegration.Instance.ReportScore();
            }
            else if (newEntity.state == State.LoaderGrid)
            {
                soundManager.StopTicTac();

                if (this.countdownModeCoroutine != null)
                {
                    StopCoroutine(this.countdownModeCoroutine);
                    this.countdownModeCoroutine = null;
                }
            }
            else if (newEntity.state == State.Challenges)
            {
                if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
                {
                    DeltaDNAAnalytics.Instance.TrackChallengeAbandoned(ResourceManager.Instance, ResourceManager.Instance.Challenges.CurrentChallengeId);
                }
            }
        }

        // Инициализация игры
        private void InitGame()
        {
            // StartCount 0 means the tutorial has never been completed. The tutorial opens without
            // a close button, and EndTutorial raises the count to 1.
            if (this.rm.StartCount == 0)
            {
                _gameplayGameObject.SetActive(true);
                StartTutorial(false);
            }
            else
            {
                bool isFinishedEnvironment = false;

                if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
                {
                    // Challenges store their saved environment under the challenge id. Other modes
                    // pass string.Empty, so each mode has one saved slot.
                    isFinishedEnvironment = GameEnvironmentManager.IsFinishedEnviroment(ResourceManager.Instance.CurrentGameMode, ResourceManager.Instance.Challenges.CurrentChallengeId.ToString());
                }
                else
                {
                    isFinishedEnvironment = GameEnvironmentManager.IsFinishedEnviroment(ResourceManager.Instance.CurrentGameMode, string.Empty);
                }

                // A saved game that already finished has nothing to resume, so the player goes to
                // the menu. Otherwise the startup animation runs; it presumably leads to
                // LaunchGameAfterAnimLogo.
                if (isFinishedEnvironment)
                {
                    ResetToMainMenu();
                }
                else
                {
                    this.startupManager.AnimStartup();
                }
            }

            // Launches are counted here only after the first tutorial has ended. Example:
            // StartCount 1 on the second launch becomes 2, while 0 on the first launch stays 0
            // until EndTutorial.
            if (this.rm.StartCount > 0)
            {
                this.rm.StartCount += 1;
            }
        }

        #region Переключатели состояний игры

        /// <summary>
        /// Clearing IsAlreadyRevive lets the next session offer one revive again. The objects are
        /// activated because the tutorial path may have disabled the grid.
        /// </summary>
        public void ResetToMainMenu()
        {
            _gameplayGameObject.SetActive(true);
            _helpSystemGameObject.SetActive(true);
            this.gameGrid.gameObject.SetActive(true);
            isGameOver = false;
            ResourceManager.Instance.IsAlreadyRevive = false;
            this.SetGameState(new StateEntity(State.Menu));
            this.startupManager.ShowUI();
        }

        #endregion

        // Добавляем подписку на событие
        private void OnEnable()
        {
            // These four subscriptions are undone in OnDisable, so disabling and re-enabling the
            // component never adds a handler twice.
            this.gameGrid.OnItemMatched += GameGrid_OnItemMatched;
            this.gameGridInput.startTakeItem += GameGrid_OnStartTakeItem;
            this.rm.Challenges.OnFinishChallenge += Challenges_OnFinishChallenge;
            GameServicesIntegration.Instance.OnAuthCompleted += GameServices_OnAuthCompleted;
        }

        private void PublishingService_OnEnableMusic()
        {
            this.isDisableMusic = false;
        }

        private void PublishingService_OnDisableMusic()
        {
            this.isDisableMusic = true;

            // The tick sound only plays in countdown modes, so it only needs stopping there. The
            // countdown itself pauses through isDisableMusic.
            if (this.rm.CurrentGameMode == GameMode.sec60 || this.rm.CurrentGameMode == GameMode.sec120)
            {
                soundManager.StopTicTac();
            }
        }

        // Отписка на событие
        private void OnDisable()
        {
            // During teardown the grid, input or singletons may already be destroyed. Unity's
            // overloaded null check and the IsNull flags skip unsubscribing from those.
            if (this.gameGrid != null)
            {
                this.gameGrid.OnItemMatched -= GameGrid_OnItemMatched;
            }

            if (this.gameGridInput != null)
            {
                this.gameGridInput.startTakeItem -= GameGrid_OnStartTakeItem;
            }

            if (!ResourceManager.IsNull)
            {
                this.rm.Challenges.OnFinishChallenge -= Challenges_OnFinishChallenge;
            }

            if (!GameServicesIntegration.IsNull)
            {
                GameServicesIntegration.Instance.OnAuthCompleted -= GameServices_OnAuthCompleted;
            }
        }

        // Update is called once per frame
        void Update() { }

        /// <summary>
        /// Load is deferred by 2 seconds with time scale ignored, so OnFinishedLaunch listeners run
        /// before the saved board is restored.
        /// </summary>
        public void LaunchGameAfterAnimLogo()
        {
            _gameplayGameObject.SetActive(true);
            _helpSystemGameObject.SetActive(true);
            this.gameGrid.gameObject.SetActive(true);
            isGameOver = false;
            DG.Tweening.DOVirtual.DelayedCall(2f, () => { this.Load(); }, true);

			if (this.OnFinishedLaunch != null)
			{
                this.OnFinishedLaunch();
			}
        }

        /// <summary>
        /// Begins play on the current board without regenerating it or resetting counters. Any
        /// running countdown is stopped first; the next match starts a fresh one.
        /// </summary>
        public void StartGame()
        {
            soundManager.StopTicTac();
            if (this.countdownModeCoroutine != null)
            {
                StopCoroutine(this.countdownModeCoroutine);
                this.countdownModeCoroutine = null;
            }
            // Setting Play also clears the back-navigation history, so Back cannot return to menus
            // seen before this game.
            SetGameState(new StateEntity(State.Play));

            if (this.OnStartGame != null)
            {
                this.OnStartGame();
            }

            // New Play Start
            GameAnalytics.Instance.TrackNewPlayStart(ResourceManager.Instance.CurrentGameMode);

            if (this.rm.CurrentGameMode == GameMode.challenges)
            {
                DeltaDNAAnalytics.Instance.TrackStartChallenge(this.rm, this.rm.Challenges.CurrentChallengeId);
            }
            else
            {
                DeltaDNAAnalytics.Instance.TrackGameplayStart(this.rm, false);
            }
        }

        /// <summary>
        /// Starts a new game in the current mode. It stops any countdown, builds a fresh board,
        /// resets the mode's counters, enters Play, and then reports the new play to analytics.
        /// </summary>
        public void Restart()
        {
            this.isGameOver = false;
            this._helpSystemGameObject.SetActive(true);
            soundManager.StopTicTac();

            if (this.countdownModeCoroutine != null)
            {
                StopCoroutine(this.countdownModeCoroutine);
                this.countdownModeCoroutine = null;
            }

            if (this.rm.CurrentGameMode == GameMode.challenges)
            {
                // A challenge restarts from its predefined grid parsed from the challenge JSON.
                // Other modes get a freshly generated field in a new environment.
                ResourceManager.Instance.GameEnvironment.New(ResourceManager.Instance.CurrentGameMode, ResourceManager.Instance.Challenges.CurrentChallengeId.ToString());
                ResourceManager.Instance.GameEnvironment.AddGridState(Helpers.DictStringFromJson(ResourceManager.Instance.Challenges.CurrentChallenge.Grid));
                IntVector2 size = GetGridSize(this.rm.CurrentGameMode);
                this.gameGrid.Load(size, GetGridPadding(size));
            }
            else
            {
                ResourceManager.Instance.GameEnvironment.New(ResourceManager.Instance.CurrentGameMode, string.Empty);
                IntVector2 size = GetGridSize(this.rm.CurrentGameMode);
                this.gameGrid.GenerateStartField(size, GetGridPadding(size));
            }

            ResourceManager.Instance.IsFinishedGame = false;

            // Reset values
            switch (rm.CurrentGameMode)
            {
                case GameMode.sec60:
                    rm.CountdownModeTimer = 60;
                    break;

                case GameMode.sec120:
                    rm.CountdownModeTimer = 120;
                    break;

                case GameMode.moves30:
                    rm.CountMoves = 30;
                    break;

                case GameMode.moves60:
                    rm.CountMoves = 60;
                    break;

                // For challenges, Y is the limit. A ReachNumberXInYMoves challenge with Y = 25
                // gets 25 moves, and a ReachNumberXInLessThanYSeconds challenge with Y = 90 gets
                // 90 seconds.
                case GameMode.challenges:
                    if (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInYMoves ||
                        ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves)
                    {
                        rm.CountMoves = ResourceManager.Instance.Challenges.CurrentChallenge.Y;
                    }
                    else if (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds ||
                        ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)
                    {
                        rm.CountdownModeTimer = ResourceManager.Instance.Challenges.CurrentChallenge.Y;
                    }
                    break;
            }
            // End

            SetGameState(new StateEntity(State.Play));
            rm.CurrentScore = 0;
            ResourceManager.Instance.IsAlreadyRevive = false;

            if (this.OnRestartGame != null)
            {
                this.OnRestartGame();
            }

            rm.Undo.ResetCount();
            rm.Mission.ResetProgressAfterRestartGame();

            // New Play Start
            GameAnalytics.Instance.TrackNewPlayStart(ResourceManager.Instance.CurrentGameMode);

            if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
            {
                DeltaDNAAnalytics.Instance.TrackStartChallenge(this.rm, this.rm.Challenges.CurrentChallengeId);
            }
            else
            {
                DeltaDNAAnalytics.Instance.TrackGameplayStart(ResourceManager.Instance, true);
            }
        }

        /// <summary>
        /// Restores the saved environment for the current mode, or the current challenge, and
        /// rebuilds the grid from it. The counters, score and game state stay as they were.
        /// </summary>
        public void Load()
        {
            this.isGameOver = false;
            this._helpSystemGameObject.SetActive(true);
            soundManager.StopTicTac();

            if (this.countdownModeCoroutine != null)
            {
                StopCoroutine(this.countdownModeCoroutine);
                this.countdownModeCoroutine = null;
            }

            if (this.rm.CurrentGameMode == GameMode.challenges)
            {
                ResourceManager.Instance.GameEnvironment.Load(ResourceManager.Instance.CurrentGameMode, ResourceManager.Instance.Challenges.CurrentChallengeId.ToString());
            }
            else
            {
                ResourceManager.Instance.GameEnvironment.Load(ResourceManager.Instance.CurrentGameMode, string.Empty);
            }

            IntVector2 size = GetGridSize(this.rm.CurrentGameMode);
            this.gameGrid.Load(size, GetGridPadding(size));

            if (this.OnLoadGame != null)
            {
                this.OnLoadGame();
            }
        }

        /// <summary>
        /// Grants a small extension: 5 moves in move-limited modes and move challenges, or 30
        /// seconds in timed challenges. It marks the revive as used, returns to Play and shuffles
        /// the board.
        /// </summary>
        public void Revive()
        {
            switch (rm.CurrentGameMode)
            {
                case GameMode.moves30:
                    this.rm.CountMoves = 5;
                    break;

                case GameMode.moves60:
                    this.rm.CountMoves = 5;
                    break;

                case GameMode.challenges:
                    if (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInYMoves ||
                        ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves)
                    {
                        this.rm.CountMoves = 5;
                    }
                    else if (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds ||
                        ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)
                    {
                        this.rm.CountdownModeTimer = 30;
                    }
                    break;
            }

            // GameOver reads this flag, so a revived game is never offered a second revive.
            ResourceManager.Instance.IsAlreadyRevive = true;
            this.isGameOver = false;
            SetGameState(new StateEntity(State.Play));
            this.gameGrid.ShuffleElements();

            if (this.OnReviveGame != null)
            {
                this.OnReviveGame();
            }
        }

        /// <summary>
        /// Leaves the board and counters untouched. Only the game-over flag and the Play state
        /// change.
        /// </summary>
        public void ContinueGameAfterNoMoreMoves()
        {
            this.isGameOver = false;
            SetGameState(new StateEntity(State.Play));
        }

        public void Refresh()
        {
            // Turning the help system off and back on sends OnDisable and then OnEnable to its
            // components before the field is refreshed.
            _helpSystemGameObject.SetActive(false);
            _helpSystemGameObject.SetActive(true);
            IntVector2 size = GetGridSize(this.rm.CurrentGameMode);
            this.gameGrid.RefreshField(size, GetGridPadding(size));
        }

        /// <summary>
        /// Routes a game end by mode. Timed and move-limited modes always go to the failed flow
        /// after a screenshot and animation. Challenges and the other modes may offer one revive
        /// first. A jam-board challenge that jams is counted as a success instead.
        /// </summary>
        public void GameOver(GameOverType type)
        {
            // This branch runs before the isGameOver guard. Jamming the board completes a jam-type
            // challenge through VerificationFinish, and control returns before any failure
            // handling.
            if (this.rm.CurrentGameMode == GameMode.challenges && type == GameOverType.NoMatchPath) // Challenge велид - джем борда когда джемнешься
            {
                if (this.rm.Challenges.CurrentChallenge.Type == ChallengeType.JamBoard ||
                    this.rm.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves ||
                    this.rm.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)
                {
                    this.isGameOver = true;
                    this.rm.Challenges.VerificationFinish(ChallengesTypeVerification.JamBoard, 0);
                    return;
                }
            }
            // Only the first call in a session continues. For example, the final move and the
            // board jamming in the same turn both call GameOver, but only one game-over flow runs.
            if (this.isGameOver)
            {
                return;
            }
            // Active doubler and hammer modes are switched off so they do not carry into a revive
            // or the next game.
            ResourceManager.Instance.X2PowerUp.IsUse = false;
            ResourceManager.Instance.HammerPowerUp.IsUse = false;
            this.isGameOver = true;
            _helpSystemGameObject.SetActive(false);

            if (this.rm.CurrentGameMode == GameMode.sec60 || this.rm.CurrentGameMode == GameMode.sec120)
            {
                soundManager.StopTicTac();

                if (this.countdownModeCoroutine != null)
                {
                    StopCoroutine(this.countdownModeCoroutine);
                    this.countdownModeCoroutine = null;
                }

                // The screenshot is taken before the game-over animation starts, so it shows the
                // final board. The failed flow follows 2.5 s later with time scale ignored.
                StartCoroutine(CreateScreenshot(() =>
                {
                    this.gameGrid.GameOverAnimation();
                    DG.Tweening.DOVirtual.DelayedCall(2.5f, () => { this.GameOverAfterNoMoreMoves(); }, true);
                }));
            }
            else if (rm.CurrentGameMode == GameMode.moves30 ||
                rm.CurrentGameMode == GameMode.moves60)
            {
                StartCoroutine(CreateScreenshot(() =>
                {
                    this.gameGrid.GameOverAnimation();
                    DG.Tweening.DOVirtual.DelayedCall(2.5f, () => { this.GameOverAfterNoMoreMoves(); }, true);
                }));
            }
            else if (rm.CurrentGameMode == GameMode.challenges)
            {
                soundManager.StopTicTac();

                if (this.countdownModeCoroutine != null)
                {
                    StopCoroutine(this.countdownModeCoroutine);
                    this.countdownModeCoroutine = null;
                }
                this.gameGrid.GameOverAnimation();
                // Challenges take no screenshot. After the animation a revive is offered once if a
                // rewarded video is ready; otherwise the challenge fails.
                DG.Tweening.DOVirtual.DelayedCall(2.5f, () =>
                {
                    if (!ResourceManager.Instance.IsAlreadyRevive && PublishingService.Instance.IsRewardedVideoReady())
                    {
                        this.SetGameState(new StateEntity(State.Revive));
                        ResourceManager.Instance.IsAlreadyRevive = true;
                    }
                    else
                    {
                        this.ChallengeFailed();
                    }
                }, true);
            }
            else
            {
                // Remaining modes offer the same single revive. Without one, they enter
                // NoMoreMoves, from which ContinueGameAfterNoMoreMoves can resume play.
                StartCoroutine(CreateScreenshot(() =>
                {
                    this.gameGrid.GameOverAnimation();
                    DG.Tweening.DOVirtual.DelayedCall(2.5f, () =>
                    {
                        if (!ResourceManager.Instance.IsAlreadyRevive && PublishingService.Instance.IsRewardedVideoReady())
                        {
                            this.SetGameState(new StateEntity(State.Revive));
                            ResourceManager.Instance.IsAlreadyRevive = true;
                        }
                        else
                        {
                            this.SetGameState(new StateEntity(State.NoMoreMoves));
                        }
                    }, true);
                }));
            }
        }

        /// <summary>
        /// Waits 0.4 s for the board to settle, then waits for the end of the frame so ReadPixels
        /// copies the fully rendered screen. The capture is an RGB24 texture without mipmaps. Apply
        /// uploads it to the GPU before the callback runs.
        /// </summary>
        IEnumerator CreateScreenshot(Action callback = null)
        {
            yield return new WaitForSeconds(.4f);
            yield return new WaitForEndOfFrame();
            int width = Screen.width;
            int height = Screen.height;
            // Only the newest screenshot is shown or shared, so the previous texture is freed.
            if (CurrTextureScreenshot != null)
            {
                Destroy(CurrTextureScreenshot);
            }
            CurrTextureScreenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
            CurrTextureScreenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            CurrTextureScreenshot.Apply();
            if (callback != null)
                callback();
        }

        // Игра окончена - Challenge провален
        public void ChallengeFailed()
        {
            // New Play Finished
            int powerups = rm.X2PowerUp.CountUse + rm.HammerPowerUp.CountUse + rm.ShufflePowerUp.CountUse;
            // Finishes the play in analytics, resets mission progress, marks the game finished and
            // reports the score. The ChallengeFailed state is set only in the interstitial's
            // completion callback.
            GameAnalytics.Instance.TrackNewPlayFinished(ResourceManager.Instance.CurrentGameMode, this.gameGridMatch.CurrMaxElement, powerups, ResourceManager.Instance.Undo.TotalCountUsed);

            if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
            {
                DeltaDNAAnalytics.Instance.TrackChallengeFailed(ResourceManager.Instance, ResourceManager.Instance.Challenges.CurrentChallengeId, ResourceManager.Instance.IsAlreadyRevive);
            }
            // IsFinishedGame makes InitGame send the next launch to the menu instead of resuming
            // this board.
            this.rm.Mission.ResetProgressAfterRestartGame();
            this.isGameOver = true;
            ResourceManager.Instance.IsFinishedGame = true;
            GameServicesIntegration.Instance.ReportScore();

            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                this.SetGameState(new StateEntity(State.ChallengeFailed));
                GameAnalytics.Instance.TrackInterstitial();
            });
        }

        // Игра окончена - логика после отображения рекламы
        public void GameOverAfterNoMoreMoves()
        {
            // New Play Finished
            int powerups = rm.X2PowerUp.CountUse + rm.HammerPowerUp.CountUse + rm.ShufflePowerUp.CountUse;
            // Unlike ChallengeFailed, this reports a gameplay failure for every mode, and it adds
            // a challenge failure when in challenge mode.
            GameAnalytics.Instance.TrackNewPlayFinished(ResourceManager.Instance.CurrentGameMode, this.gameGridMatch.CurrMaxElement, powerups, ResourceManager.Instance.Undo.TotalCountUsed);
            DeltaDNAAnalytics.Instance.TrackGameplayFailed(ResourceManager.Instance, ResourceManager.Instance.IsAlreadyRevive);

            if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
            {
                DeltaDNAAnalytics.Instance.TrackChallengeFailed(ResourceManager.Instance, ResourceManager.Instance.Challenges.CurrentChallengeId, ResourceManager.Instance.IsAlreadyRevive);
            }
            this.rm.Mission.ResetProgressAfterRestartGame();
            this.isGameOver = true;
            ResourceManager.Instance.IsFinishedGame = true;
            GameServicesIntegration.Instance.ReportScore();

            // GameOver is entered only after the interstitial finishes, so the result screen
            // appears after the ad.
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                this.SetGameState(new StateEntity(State.GameOver));
                GameAnalytics.Instance.TrackInterstitial();
            });
        }

        // Challenge пройден
        private void Challenges_OnFinishChallenge()
        {
            // The flags are set at once so any GameOver call during the 0.4 s screenshot delay
            // returns early. The FinishChallenge state follows after the capture.
            this.isGameOver = true;
            ResourceManager.Instance.IsFinishedGame = true;

            StartCoroutine(CreateScreenshot(() =>
            {
                // New Play Finished
                int powerups = rm.X2PowerUp.CountUse + rm.HammerPowerUp.CountUse + rm.ShufflePowerUp.CountUse;
                GameAnalytics.Instance.TrackNewPlayFinished(ResourceManager.Instance.CurrentGameMode, this.gameGridMatch.CurrMaxElement, powerups, ResourceManager.Instance.Undo.TotalCountUsed);

                this.rm.Mission.ResetProgressAfterRestartGame();
                GameServicesIntegration.Instance.ReportScore();
                SetGameState(new StateEntity(State.FinishChallenge));
                DeltaDNAAnalytics.Instance.TrackCompleteChallenge(ResourceManager.Instance, ResourceManager.Instance.Challenges.CurrentChallengeId);
            }));
        }

        #region Очерёдность игровых состояний

        /// <summary>
        /// Records the entry in the history before replacing the current state, then stamps the
        /// time for the back-press debounce and raises OnChangeGameState with the new and previous
        /// states.
        /// </summary>
        public void SetGameState(StateEntity newEntity)
        {
            this.AddToQueueGameProccess(newEntity); // Добавляем состояние в очередь

            StateEntity prevGameState = this.gameState;
            gameState = newEntity;
            timeOfSetGameState = Time.time;

            if (this.OnChangeGameState != null)
            {
                this.OnChangeGameState(gameState, prevGameState);
            }
        }

        public StateEntity GetGameState()
        {
            return this.gameState;
        }

        /// <summary>
        /// Entering Play resets the whole history to Play. Any other state is pushed to the front
        /// unless the front already has that state. Example: from all Play, pushing Menu and then
        /// Challenges gives [Challenges, Menu, Play, …]. Pushing Challenges again changes nothing.
        /// </summary>
        private void AddToQueueGameProccess(StateEntity entity)
        {
            if (entity.state == State.Play)
            {
                for (int i = 0; i < this.gsQueue.Length; i++) // Если меняем режим, то обычное состояние
                {
                    this.gsQueue[i] = new StateEntity(State.Play);
                }
            }

            if (this.gsQueue[0].state != entity.state)
            {
                // Shifting from the end toward the front moves each entry back one slot, and the
                // oldest entry in slot 6 is dropped.
                for (int i = gsQueue.Length - 1; i >= 1; i--)
                {
                    this.gsQueue[i] = this.gsQueue[i - 1];
                }
                this.gsQueue[0] = entity;
            }
        }

        /// <summary>
        /// Steps back one state. Tutorial cannot be left this way, and requests within 0.2 s of the
        /// last change are ignored so a double press does not go back twice.
        /// </summary>
        public void ChangePrevGameState() // Возврат к предыдущему состоянию игры
        {
            if (this.GetGameState().state == State.Tutorial)
            {
                return;
            }

            if (Time.time - this.timeOfSetGameState < 0.2f)
            {
                return;
            }

            StateEntity prevState = this.GetPrevGameState();
            // Dropping two slots removes the current and previous states; SetGameState then pushes
            // the previous one back to the front. Example: [Challenges, Menu, Play, …] becomes
            // [Play, Play, …], then [Menu, Play, …]. Slots 5 and 6 keep their old entries.
            for (int i = 0; i < this.gsQueue.Length - 2; i++)
            {
                this.gsQueue[i] = this.gsQueue[i + 2];
            }
            this.SetGameState(prevState);
        }

        /// <summary>
        /// Re-applies the front history entry. It matches the front already, so it is not pushed
        /// again, but OnChangeGameState is raised once more with it.
        /// </summary>
        public void BackStateLoader()
        {
            SetGameState(this.gsQueue[0]);
        }

        public StateEntity GetPrevGameState()
        {
            return this.gsQueue[1];
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// The grid and game UI are hidden while the tutorial objects are shown. Entering Tutorial
        /// also blocks ChangePrevGameState until EndTutorial sets another state.
        /// </summary>
        public void StartTutorial(bool haveCloseButton)
        {
            _helpSystemGameObject.SetActive(false);
            SetGameState(new StateEntity(State.Tutorial));
            this._gameUIGameObject.SetActive(false);
            this.gameGrid.gameObject.SetActive(false);
            this._tutorialGameObject.SetActive(true);
            this._tutorialUIGameObject.SetActive(true);
            this._tutorialGameObject.GetComponent<TutorialManager>().StartTutorial(haveCloseButton);
        }

        /// <summary>
        /// A count of 1 after the increment means the first-launch tutorial just ended, so a fresh
        /// game is created. A tutorial reopened later returns to the menu or to play, depending on
        /// the history.
        /// </summary>
        public void EndTutorial()
        {
            this.rm.StartCount += 1;
            // PlayerPrefs.Save writes pending preference changes to disk now, so an exit right
            // after the tutorial still keeps the updated data.
            PlayerPrefs.Save();
            this._helpSystemGameObject.SetActive(true);
            this._gameUIGameObject.SetActive(true);
            this.gameGrid.gameObject.SetActive(true);

            if (this.rm.StartCount == 1)
            {
                this.Restart();
                this.startupManager.AnimShowUI();
                SetGameState(new StateEntity(State.Play));
            }
            else
            {
                this.startupManager.GenerateUiStartPositions();
                this.startupManager.ShowUI();

                // With Tutorial at the front, slot 1 holds the state the tutorial was opened from
                // and slot 2 the state before that. A GameOver or Menu there sends the player to
                // the menu instead of back into play.
                if (gsQueue[2].state == State.GameOver ||
                    gsQueue[2].state == State.Menu)
                {
                    _gameplayGameObject.SetActive(true);
                    _helpSystemGameObject.SetActive(true);
                    this.gameGrid.gameObject.SetActive(true);
                    isGameOver = false;
                    SetGameState(new StateEntity(State.Menu));
                }
                else
                {
                    SetGameState(new StateEntity(State.Play));
                    IntVector2 size = GetGridSize(this.rm.CurrentGameMode);
                    this.gameGrid.RefreshField(size, GetGridPadding(size));
                }
            }
            this._tutorialGameObject.SetActive(false);
            this._tutorialUIGameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Counts rm.CountdownModeTimer down once per real second while the state is Play and
        /// isDisableMusic is false. The tick sound plays while 1 to 9 seconds remain. When the
        /// counter reaches 0, GameOver(TimeEnded) is called. The remaining time stays in rm, so a
        /// stopped and restarted coroutine continues from it.
        /// </summary>
        IEnumerator CountdownModeTimer()
        {
            if (this.OnStartCountdownTimer != null)
            {
                this.OnStartCountdownTimer();
            }

            // A counter that is already 0 ends the game right after OnStartCountdownTimer is
            // raised, without waiting.
            while (this.rm.CountdownModeTimer > 0)
            {
                yield return new WaitForSeconds(1f);

                if (!this.isDisableMusic)
                {
                    if (this.GetGameState().state == State.Play)
                    {
                        this.rm.CountdownModeTimer--;

                        // Example: 10 becomes 9 and the tick plays; 1 becomes 0 and the tick stops
                        // before the loop exits.
                        if (this.rm.CountdownModeTimer < 10 && this.rm.CountdownModeTimer > 0)
                        {
                            soundManager.PlayTicTac();
                        }
                        else
                        {
                            soundManager.StopTicTac();
                        }
                    }
					else
					{
                        soundManager.StopTicTac();
					}
                }
            }

            this.GameOver(GameOverType.TimeEnded);
        }

        /// <summary>
        /// Offsets passed to the grid layout: (-3, -4.5) for 3x3, (-4.5, -6) for 4x4, and (-6, -8)
        /// for 5x5 and every other size, including challenge sizes.
        /// </summary>
        private Vector2 GetGridPadding(IntVector2 size)
        {
            Vector2 padding = new Vector2(-6f, -8f);
            if (size.x == 3 && size.y == 3)
            {
                padding = new Vector2(-3f, -4.5f);
            }
            else if (size.x == 4 && size.y == 4)
            {
                padding = new Vector2(-4.5f, -6f);
            }

            return padding;
        }

        /// <summary>
        /// Chooses by ResourceManager.Instance.CurrentGameMode. 3x3 and 4x4 modes get their size,
        /// challenges use the current challenge's size, and every other mode gets 5x5. Every caller
        /// passes rm.CurrentGameMode.
        /// </summary>
        private IntVector2 GetGridSize(GameMode mode)
        {
            IntVector2 size = new IntVector2(5, 5);
            switch (ResourceManager.Instance.CurrentGameMode)
            {
                case GameMode.m3x3:
                    size = new IntVector2(3, 3);
                    break;
                case GameMode.m4x4:
                    size = new IntVector2(4, 4);
                    break;
                case GameMode.challenges:
                    size = ResourceManager.Instance.Challenges.CurrentChallenge.Size;
                    break;
            }

            return size;
        }

        private void GameGrid_OnStartTakeItem(GridItem griditem)
        {
            if (this.OnStartTakeItem != null)
            {
                this.OnStartTakeItem();
            }
        }

        /// <summary>
        /// Called for each match. In timed modes and timed challenges, the first match starts the
        /// countdown. In move-limited modes and move challenges, each match spends one move, and
        /// the game ends when the moves reach 0.
        /// </summary>
        private void GameGrid_OnItemMatched()
        {
            if (this.rm.CurrentGameMode == GameMode.sec60 || this.rm.CurrentGameMode == GameMode.sec120 ||
                (this.rm.CurrentGameMode == GameMode.challenges && (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds ||
                ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)))
            {
                if (!this.isGameOver && this.countdownModeCoroutine == null)
                {
                    this.countdownModeCoroutine = StartCoroutine(CountdownModeTimer());
                }
            }

            if (this.rm.CurrentGameMode == GameMode.moves30 || this.rm.CurrentGameMode == GameMode.moves60 ||
                (this.rm.CurrentGameMode == GameMode.challenges && (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInYMoves ||
                ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves)))
            {
                // The counter never goes below 0. Example: with 1 move left, a match makes it 0
                // and calls GameOver(NoMoves).
                if (this.rm.CountMoves > 0)
                {
                    this.rm.CountMoves--;
                }

                if (this.rm.CountMoves == 0)
                {
                    this.GameOver(GameOverType.NoMoves);
                }
            }

            if (this.OnMatchedItem != null)
            {
                this.OnMatchedItem();
            }
        }

        /// <summary>
        /// Opening the star shop pauses the countdown by stopping its coroutine. The remaining
        /// seconds stay in rm.CountdownModeTimer.
        /// </summary>
        public void OnShowShopStars()
        {
            soundManager.StopTicTac();

            if (this.countdownModeCoroutine != null)
            {
                StopCoroutine(this.countdownModeCoroutine);
                this.countdownModeCoroutine = null;
            }
        }

        /// <summary>
        /// In timed modes and timed challenges, closing the shop restarts the countdown from the
        /// stored remaining time, unless a countdown is already running.
        /// </summary>
        public void OnHideShopStars()
        {
            if (this.rm.CurrentGameMode == GameMode.sec60 || this.rm.CurrentGameMode == GameMode.sec120 ||
                (this.rm.CurrentGameMode == GameMode.challenges && (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds ||
                ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)))
            {
                if (this.countdownModeCoroutine == null)
                {
                    this.countdownModeCoroutine = StartCoroutine(CountdownModeTimer());
                }
            }
        }

        // Game services authentication result
        private void GameServices_OnAuthCompleted(bool isSuccess)
        {
            if (isSuccess)
            {
                purchaser.ReinitializePurchasing();
            }
        }
    }
}
