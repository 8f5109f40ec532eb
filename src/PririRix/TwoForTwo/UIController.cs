/*
 * Keeps the game's UI panels and popups in step with the game manager's state machine. Button
 * callbacks and the back key mostly ask the game manager for a new state, and the state-change
 * handler then opens or closes the matching panels with DOTween slide and fade animations. A few
 * overlays sit outside the state machine and are driven directly: the message box, the
 * reached-star popup, the stars shop and rate-us. Those overlays have their own dimming backdrops;
 * the other popups share one backdrop. Two PlayerPrefs keys let an unclosed reached-star popup
 * reappear on the next launch, and publishing-service session events freeze and restore the time
 * scale.
 */
using DG.Tweening;
using PririRix.Lang;
using PririRix.ModaLibra;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
  /// <summary>
  /// Every serialized reference must be assigned in the inspector, because OnEnable subscribes to
  /// gameManager and gridMatch and Update reads the popups directly.
  /// </summary>
  public class UIController : MonoBehaviour
  {

    [SerializeField] Assets.Scripts.Synonia.Grid.Grid grid;
    /// <summary>
    /// Source of the current and previous game state; its state-change event drives most of the
    /// popup logic below.
    /// </summary>
    [SerializeField] Assets.Scripts.Synonia.GameManager gameManager;
    [SerializeField] GridMatch gridMatch;
    [SerializeField] SoundManager sound;
    [HeaderAttribute("UI Window")]
    [SerializeField] UIMenu menu;
    [SerializeField] UIGameModes gameModes;

    [HeaderAttribute("UI Game State Popups")]
    [SerializeField] Image bgFade;
    [SerializeField] UIPopup pause;
    [SerializeField] UISettings settings;
    [SerializeField] UIGameOver gameOver;
    [SerializeField] UISkins skins;
    [SerializeField] UIRateUs rateUs;
    [SerializeField] UINoMoreMovesPopup noMoreMoves;
    [SerializeField] UIRevive revive;
    /// <summary>
    /// Switched on and off instantly by ShowRateUsWindow and HideRateUsWindow, alongside the shared
    /// bgFade animation.
    /// </summary>
    [SerializeField] Image bgFadeRateUs;
    [SerializeField] UIGift gift;
    [SerializeField] UIDailyQuest dailyQuest;
    [SerializeField] Image bgFadeMissionsPopup;
    [SerializeField] UIMissions missions;
    [SerializeField] UIChallenges challenges;
    [SerializeField] UIFinishChallenge finishChallenge;
    [SerializeField] UIFailedChallenge challengeFailed;
    [SerializeField] UIPopup startedPackPopup;

    [HeaderAttribute("UI Message popup")]
    [SerializeField] Image bgFadeWindowPopup;
    [SerializeField] UIMessagePopup messagePopupWindow;

    public UIMessagePopup MessagePopupWindow { get { return messagePopupWindow; } }


    [HeaderAttribute("UI Other Popups")]
    [SerializeField] Image bgFadeLoaderGridPopup;
    [SerializeField] UIPopup loaderGridPopup;

    [SerializeField] Image bgFadeReachedStarPopup;
    [SerializeField] UIReachedStar reachedStarPopup;

    [SerializeField] Image bgFadeShopStarsPopup;
    [SerializeField] UIShopStars shopStarsPopup;

    public UIReachedStar ReachedStarPopup { get { return reachedStarPopup; } }
    public UIShopStars ShopStarsPopup { get { return shopStarsPopup; } }

    float startShowWelcomeBackPopupTime;
    /// <summary>
    /// Time.time of the last reached-star showing; AnimHideReachedStarPopup ignores close requests
    /// for one second after it.
    /// </summary>
    float startShowReachedStarPopupTime;
    /// <summary>
    /// Show sequence of the loader-grid popup, kept so the hide path can finish it before starting
    /// its own tweens.
    /// </summary>
    Sequence sqShowWelcomeBack;

    /// <summary>
    /// False until the delayed launch callback runs or a restart or load happens; while false,
    /// ChangeStateToPauseInGame refuses to pause.
    /// </summary>
    bool isAlreadyLaunch;
    public bool IsAlreadyLaunch { get { return isAlreadyLaunch; } }

    #region Sleep Mode

    /// <summary>
    /// Timestamp of the last move to the background; set in the initializer, so a resume with no
    /// earlier pause is measured from when this object was created.
    /// </summary>
    double tSetPaused = Helpers.GetCurrentUnixTimestamp();


    #endregion

    #region Delayed buttons

    /// <summary>
    /// Time.time of the last accepted ChangeToPrevState; it starts at 0, so the first press counts
    /// once 0.65 s of play time have passed.
    /// </summary>
    float lastChangePrevState;

    #endregion


    /// <summary>
    /// Set to 1 while the reached-star popup is shown and not yet closed; it is stored in
    /// PlayerPrefs, so the launch handler can show the popup again after a restart of the app.
    /// </summary>
    private const string REACHED_STAR_POPUP_STATUS = "REACHED_STAR_POPUP_STATUS";
    /// <summary>
    /// Read as the second argument of UpdateValues on launch, and cleared together with the status
    /// key when the popup closes.
    /// </summary>
    private const string REACHED_STAR_POPUP_RWD = "REACHED_STAR_POPUP_RWD";
    private const string SHOW_MISSION_POPUP_AFTER_UPDATE = "SHOW_MISSION_POPUP_AFTER_UPDATE";

    #region Unity Events

    /// <summary>
    /// The publishing-service handlers are attached once here, not in OnEnable, so disabling this
    /// component leaves them attached.
    /// </summary>
    void Start()
    {
      PublishingService.Instance.OnSessionStartHidden += PublishingService_OnSessionStartHidden;
      PublishingService.Instance.OnSessionStartShown += PublishingService_OnSessionStartShown;
    }

    /// <summary>
    /// Paired with OnDisable, so re-enabling the component subscribes again without leaving
    /// duplicates.
    /// </summary>
    void OnEnable()
    {
      gameManager.OnChangeGameState  += GameManager_OnChangeGameState;
      gameManager.OnFinishedLaunch   += GameManagerOnFinishedLaunchGame;
      gameManager.OnRestartGame      += GameManager_OnRestartGame;
      gameManager.OnLoadGame         += GameManager_OnLoadGame;
      gridMatch.OnMatchNewMaxElem += GridMatch_OnMatchNewMaxElem;
    }

    void OnDisable()
    {
      // Unity's overloaded == reports destroyed objects as null, so during scene teardown this
      // skips managers that are already gone.
      if(gameManager != null)
      {
        gameManager.OnChangeGameState  -= GameManager_OnChangeGameState;
        gameManager.OnFinishedLaunch   -= GameManagerOnFinishedLaunchGame;
        gameManager.OnRestartGame      -= GameManager_OnRestartGame;
        gameManager.OnLoadGame         -= GameManager_OnLoadGame;
      }

      if(gridMatch != null)
      {
        gridMatch.OnMatchNewMaxElem -= GridMatch_OnMatchNewMaxElem;
      }
    }


    /// <summary>
    /// The back key (Escape) closes overlays that are not game states first, in a fixed priority,
    /// and each one consumes the press. Example: with the message box open over Pause, the first
    /// press closes the box and a second press resumes Play.
    /// </summary>
    void Update()
    {
      if(Input.GetKeyDown(KeyCode.Escape))
      {
        if(messagePopupWindow.ActiveSelf)
        {
          HideMessagePopup();
          return;
        }

        if(shopStarsPopup.ActiveSelf)
        {
          AnimHideShopStarsPopup();
          return;
        }

        if(reachedStarPopup.ActiveSelf)
        {
          reachedStarPopup.ClickContinue();
          return;
        }

        if(gameOver.IsShowFullscreenshot)
        {
          gameOver.HideFullScreenshot();
          return;
        }

        if(rateUs.ActiveSelf)
        {
          HideRateUsWindow();
          return;
        }

        // States without a case here, such as Menu, Tutorial and RandomSkin, ignore the back key.
        switch (gameManager.GetGameState().state)
        {
          case State.Play:              ChangeStateToPause();                                     break;
          case State.Pause:             gameManager.SetGameState(new StateEntity(State.Play));    break;
          case State.GameOver:          RestartGame();                                            break;
          // Back on the no-more-moves screen ends the game instead of continuing; the popup slides
          // away first if it is visible.
          case State.NoMoreMoves:
            {
              if(noMoreMoves.ActiveSelf)
              {
                AnimHidePopup(noMoreMoves);
              }

              gameManager.GameOverAfterNoMoreMoves();
              break;
            }
          case State.SkinsShop:         ChangeToPrevState();                                      break;
          case State.Settings:          ChangeToPrevState();                                      break;
          case State.Revive:            revive.OnCloseButtonClicked();                            break;
          case State.Gift:              ChangeToPrevState();                                      break;
          case State.DailyQuest:        ChangeToPrevState();                                      break;
          case State.GameModes:         ChangeToPrevState();                                      break;
          case State.Missions:          ChangeToPrevState();                                      break;
          // These cases set their target state directly, so they skip the 0.65 s debounce in
          // ChangeToPrevState.
          case State.Challenges:        gameManager.SetGameState(new StateEntity(State.Menu));    break;
          case State.FinishChallenge:   gameManager.SetGameState(new StateEntity(State.Challenges)); break;
          case State.ChallengeFailed:   gameManager.SetGameState(new StateEntity(State.Challenges)); break;
          // Leaving LoaderGrid for Play closes the loader popup through the Play case of the state
          // handler.
          case State.LoaderGrid:        gameManager.SetGameState(new StateEntity(State.Play));    break;
          case State.StartedPack:       ChangeToPrevState();                                      break;
        }
      }
    }

    #endregion

    #region GameManager event

    /// <summary>
    /// Waits 3.1 s after launch. If the game has left the menu by then, it opens the loader-grid
    /// popup and shows again a reached-star popup that was still open last session, using the
    /// stored reward flag. isAlreadyLaunch becomes true at the end of the delay in every case.
    /// </summary>
    private void GameManagerOnFinishedLaunchGame()
    {
      DOVirtual.DelayedCall(3.1f, () => {

        if(gameManager.GetGameState().state != State.Menu)
        {
          gameManager.SetGameState(new StateEntity(State.LoaderGrid));

          if(PlayerPrefs.GetInt(UIController.REACHED_STAR_POPUP_STATUS, 0) == 1)
          {
            reachedStarPopup.UpdateValues(gridMatch.CurrMaxElement, PlayerPrefs.GetInt(UIController.REACHED_STAR_POPUP_RWD, 0) == 1);
            AnimShowReachedStarPopup();
          }
        }

        isAlreadyLaunch = true;
      });
    }

    /// <summary>
    /// Restart and load have no launch delay, so in-game pause is allowed at once.
    /// </summary>
    private void GameManager_OnRestartGame()
    {
      isAlreadyLaunch = true;
    }

    private void GameManager_OnLoadGame()
    {
      isAlreadyLaunch = true;
    }


    #endregion

    #region Sleep Mode under android

    /// <summary>
    /// On pause, records the time. On resume after at least 300 timestamp units (example: paused at
    /// 1000, resumed at 1250 does nothing, at 1300 it resets), a game that is not over goes from
    /// Menu to the loader grid or from GameOver to the main menu, and both power-up flags are
    /// cleared.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
      if(isPaused)
      {
        tSetPaused = Helpers.GetCurrentUnixTimestamp();
      }
      else
      {
        if(Helpers.GetCurrentUnixTimestamp() - tSetPaused >= 300d)
        {
          if(!gameManager.IsGameOver)
          {
            if(gameManager.GetGameState().state == State.Menu)
            {
              gameManager.SetGameState(new StateEntity(State.LoaderGrid));
              ResourceManager.Instance.X2PowerUp.IsUse = false;
              ResourceManager.Instance.HammerPowerUp.IsUse = false;
            }
            else if(gameManager.GetGameState().state == State.GameOver)
            {
              gameManager.ResetToMainMenu();
              ResourceManager.Instance.X2PowerUp.IsUse = false;
              ResourceManager.Instance.HammerPowerUp.IsUse = false;
            }
          }
        }

        // A resume in Menu also records a shop impression, however short the pause was.
        if(gameManager.GetGameState().state == State.Menu)
        {
          GameAnalytics.Instance.TrackIAPShopImpression();
        }
      }
    }

    #endregion

    #region Game State events

    /// <summary>
    /// Central dispatcher: each case closes the popups that do not belong to the new state and
    /// opens its own. Cases that check ActiveSelf first do not replay a show animation when the
    /// state is entered again. The previous state is not read here.
    /// </summary>
    void GameManager_OnChangeGameState(StateEntity current, StateEntity prev)
    {
      switch (current.state)
      {
        // The skins panel is switched off instantly instead of animated; menu panels are swapped
        // without animation.
        case State.Menu:
          {
            if(pause.ActiveSelf)          AnimHidePopup(pause);
            if(gameOver.ActiveSelf)       AnimHidePopup(gameOver);
            if(gift.ActiveSelf)           AnimHidePopup(gift);
            if(settings.ActiveSelf)       AnimHidePopup(settings);
            if(skins.ActiveSelf)          skins.SetActive(false);
            if(missions.ActiveSelf)       AnimHideMissionsPopup();
            if(finishChallenge.ActiveSelf)  AnimHidePopup(finishChallenge);
            if(loaderGridPopup.ActiveSelf)  AnimHideLoaderGridPopup();
            if(challengeFailed.ActiveSelf)  AnimHidePopup(challengeFailed);
            if(startedPackPopup.ActiveSelf) AnimHideStartedPackPopup();

            gameModes.SetActive(false);
            challenges.SetActive(false);
            menu.SetActive(true);
            break;
          }
        // Closes every popup that can be open during play and hides the menu-side panels beneath
        // the grid.
        case State.Play:
          {
            if(settings.ActiveSelf)       AnimHidePopup(settings);
            if(gift.ActiveSelf)           AnimHidePopup(gift);
            if(dailyQuest.ActiveSelf)     AnimHidePopup(dailyQuest);
            if(pause.ActiveSelf)          AnimHidePopup(pause);
            if(noMoreMoves.ActiveSelf)    AnimHidePopup(noMoreMoves);
            if(revive.ActiveSelf)         AnimHidePopup(revive);
            if(gameOver.ActiveSelf)       AnimHidePopup(gameOver);
            if(skins.ActiveSelf)          skins.SetActive(false);
            if(missions.ActiveSelf)       AnimHideMissionsPopup();
            if(finishChallenge.ActiveSelf)  AnimHidePopup(finishChallenge);
            if(loaderGridPopup.ActiveSelf)  AnimHideLoaderGridPopup();
            if(challengeFailed.ActiveSelf)  AnimHidePopup(challengeFailed);
            if(startedPackPopup.ActiveSelf) AnimHideStartedPackPopup();

            menu.SetActive(false);
            gameModes.SetActive(false);
            challenges.SetActive(false);

            GameAnalytics.Instance.TrackIAPShopImpression();
            break;
          }
        // Settings and skins return here by entering Pause again, and the ActiveSelf check keeps
        // the pause popup from sliding in a second time.
        case State.Pause:
          {
            if(!pause.ActiveSelf)         AnimShowPopup(pause);
            if(settings.ActiveSelf)       AnimHidePopup(settings);
            if(skins.ActiveSelf)          skins.SetActive(false);

            GameAnalytics.Instance.TrackIAPShopImpression();
            break;
          }
        case State.Settings:
          {
            if(dailyQuest.ActiveSelf)     AnimHidePopup(dailyQuest);
            if(gift.ActiveSelf)           AnimHidePopup(gift);
            if(!settings.ActiveSelf)      AnimShowPopup(settings);
            break;
          }
        // The pause popup is deactivated instantly, without its hide animation or OnHidePopup.
        case State.Tutorial:
          {
            pause.SetActive(false);
            if(gameOver.ActiveSelf)       AnimHidePopup(gameOver);
            if(settings.ActiveSelf)       AnimHidePopup(settings);
            menu.SetActive(false);
            break;
          }
        // The skins panel is checked through its gameObject here, and the revive, missions and
        // started-pack popups are closed under the game-over popup.
        case State.GameOver:
          {
            if(noMoreMoves.ActiveSelf)    AnimHidePopup(noMoreMoves);
            if(skins.gameObject.activeSelf)     skins.gameObject.SetActive(false);
            if(!gameOver.ActiveSelf)      AnimShowPopup(gameOver);
            if(settings.ActiveSelf)       AnimHidePopup(settings);
            if(missions.ActiveSelf)       AnimHideMissionsPopup();
            if(revive.ActiveSelf)         AnimHidePopup(revive);
            if(startedPackPopup.ActiveSelf) AnimHideStartedPackPopup();

            GameAnalytics.Instance.TrackIAPShopImpression();
            break;
          }
        case State.SkinsShop:
          {
            if(!skins.gameObject.activeSelf)    skins.gameObject.SetActive(true);
            break;
          }
        // Revive and missions are closed first so that only the no-more-moves popup stays on
        // screen.
        case State.NoMoreMoves:
          {
            if(revive.ActiveSelf)         AnimHidePopup(revive);
            if(missions.ActiveSelf)       AnimHideMissionsPopup();

            AnimShowPopup(noMoreMoves);
            break;
          }
        case State.Revive:
          {
            AnimShowPopup(revive);
            break;
          }
        case State.Gift:
          {
            AnimShowPopup(gift);
            break;
          }
        case State.DailyQuest:
          {
            AnimShowPopup(dailyQuest);
            break;
          }
        case State.GameModes:
          {
            gameModes.SetActive(true);
            break;
          }
        case State.Missions:
          {
            AnimShowMissionsPopup();
            break;
          }
        // Result popups and pause are closed, and the challenges panel is switched on without
        // animation.
        case State.Challenges:
          {
            if(finishChallenge.ActiveSelf) AnimHidePopup(finishChallenge);
            if(challengeFailed.ActiveSelf) AnimHidePopup(challengeFailed);
            if(pause.ActiveSelf)          AnimHidePopup(pause);

            challenges.SetActive(true);
            break;
          }
        case State.FinishChallenge:
          {
            if(!finishChallenge.ActiveSelf)     AnimShowPopup(finishChallenge);
            break;
          }
        // Menu panels are hidden under the loader popup, so the grid is what remains behind it.
        case State.LoaderGrid:
          {
            if(!loaderGridPopup.ActiveSelf)  AnimShowLoaderGridPopup();

            menu.SetActive(false);
            gameModes.SetActive(false);
            challenges.SetActive(false);
            break;
          }
        case State.ChallengeFailed:
          {
            if(revive.ActiveSelf) AnimHidePopup(revive);
            if(!challengeFailed.ActiveSelf) AnimShowPopup(challengeFailed);
            break;
          }
        case State.StartedPack:
          {
            if(!startedPackPopup.ActiveSelf) AnimShowStartedPackPopup();
            break;
          }
        case State.RandomSkin:
          {
            // 100 stars buy a random skin not owned yet; with every skin owned nothing is taken.
            // Back to the previous state once the 0.2 s guard of ChangePrevGameState has passed; an
            // open skins shop is closed so that the return to it redraws the bought skin.
            if(skins.gameObject.activeSelf)     skins.gameObject.SetActive(false);
            if(ResourceManager.Instance.Skins.BuyRandomSkin()) ResourceManager.Instance.Stars -= 100;
            DOVirtual.DelayedCall(0.25f, gameManager.ChangePrevGameState);
            break;
          }
      }
    }

    #endregion

    #region GridMatch event

    /// <summary>
    /// Outside the timed modes sec60 and sec120, a new best tile of 512 or more opens the
    /// reached-star popup without reward; progress is tracked from 64. Example: 256 only tracks,
    /// and 1024 in sec60 only tracks.
    /// </summary>
    private void GridMatch_OnMatchNewMaxElem(int bestCellNum)
    {
      if(ResourceManager.Instance.CurrentGameMode != GameMode.sec60 &&
         ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
      {
        if(bestCellNum >= 512)
        {
          reachedStarPopup.UpdateValues(bestCellNum, false);
          AnimShowReachedStarPopup();
        }
      }

      if(bestCellNum >= 64)
      {
        GameAnalytics.Instance.TrackPlayProgress(ResourceManager.Instance.CurrentGameMode, bestCellNum);
      }
    }
    #endregion

    #region Windows


    /// <summary>
    /// Alpha is set to 0 before activation so the window never shows at full opacity for a frame,
    /// then fades in over 0.2 s.
    /// </summary>
    void AnimShowWindow(UIWindow window)
    {
      window.CanvasGr.alpha = 0f;
      window.SetActive(true);
      window.CanvasGr.DOFade(1f, 0.2f).SetEase(Ease.OutQuart);
    }

    /// <summary>
    /// The window is deactivated only in the fade's completion, so ActiveSelf stays true while it
    /// fades.
    /// </summary>
    void AnimHideWindow(UIWindow window)
    {
      window.CanvasGr.DOFade(0f, 0.2f).OnComplete(() => {
        window.CanvasGr.alpha = 0f;
        window.SetActive(false);
      });
    }

    #endregion

    #region Popups

    /// <summary>
    /// Slides the missions popup down from y=1000 to 0 while its own backdrop fades to 0.6. Both
    /// tweens are inserted at time 0, so together they take 0.4 s.
    /// </summary>
    void AnimShowMissionsPopup()
    {
      Sequence sequence = DOTween.Sequence();

      missions.SetActive(true);
      missions.OnShowPopup();
      missions.RectTr.anchoredPosition = new Vector2(0, 1000);

      bgFadeMissionsPopup.gameObject.SetActive(true);
      sequence.Insert(0, bgFadeMissionsPopup.DOFade(0.6f, 0.4f));
      sequence.Insert(0, missions.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));
    }

    /// <summary>
    /// Reverse of the show: the popup is reset to 0 and slides back to 1000. Deactivation and
    /// OnHidePopup wait for completion, so ActiveSelf stays true for the 0.4 s.
    /// </summary>
    void AnimHideMissionsPopup()
    {
      Sequence sequence = DOTween.Sequence();
      missions.RectTr.anchoredPosition = new Vector2(0, 0);

      sequence.Insert(0, bgFadeMissionsPopup.DOFade(0, 0.4f));
      sequence.Insert(0, missions.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
      sequence.OnComplete(() => {
        missions.OnHidePopup();
        missions.SetActive(false);
        bgFadeMissionsPopup.gameObject.SetActive(false);
      });
    }

    /// <summary>
    /// Same slide as the missions popup, but with the popup's own Background image as the backdrop.
    /// </summary>
    void AnimShowStartedPackPopup()
    {
      Sequence sequence = DOTween.Sequence();

      startedPackPopup.SetActive(true);
      startedPackPopup.OnShowPopup();
      startedPackPopup.RectTr.anchoredPosition = new Vector2(0, 1000);

      startedPackPopup.Background.gameObject.SetActive(true);
      sequence.Insert(0, startedPackPopup.Background.DOFade(0.6f, 0.4f));
      sequence.Insert(0, startedPackPopup.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));
    }

    void AnimHideStartedPackPopup()
    {
      Sequence sequence = DOTween.Sequence();
      startedPackPopup.RectTr.anchoredPosition = new Vector2(0, 0);

      sequence.Insert(0, startedPackPopup.Background.DOFade(0, 0.4f));
      sequence.Insert(0, startedPackPopup.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
      sequence.OnComplete(() => {
        startedPackPopup.OnHidePopup();
        startedPackPopup.SetActive(false);
        startedPackPopup.Background.gameObject.SetActive(false);
      });
    }

    /// <summary>
    /// The shared backdrop is faded in only when it is inactive. Example: opening settings over
    /// pause only slides settings in, because pause already dims the screen.
    /// </summary>
    void AnimShowPopup(UIPopup window)
    {
      bool needAnimBG = !bgFade.gameObject.activeSelf;

      Sequence sequence = DOTween.Sequence();

      window.SetActive(true);
      window.OnShowPopup();
      window.RectTr.anchoredPosition = new Vector2(0, 1000);

      if(needAnimBG)
      {
        bgFade.gameObject.SetActive(true);
        sequence.Insert(0, bgFade.DOFade(0.6f, 0.4f));
      }

      sequence.Insert(0, window.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));
    }

    /// <summary>
    /// The state is checked twice, when the tweens are built and again in the completion callback,
    /// so a state change during the 0.4 s decides whether bgFade is disabled. In any state other
    /// than Menu, Tutorial or Challenges the backdrop is left as it is.
    /// </summary>
    void AnimHidePopup(UIPopup window)
    {
      Sequence sequence = DOTween.Sequence();

      window.RectTr.anchoredPosition = new Vector2(0, 0);

      if(gameManager.GetGameState().state == State.Menu)
      {
        sequence.Insert(0, bgFade.DOFade(0, 0.4f));
      }else if(gameManager.GetGameState().state == State.Tutorial)
      {
        sequence.Insert(0, bgFade.DOFade(0, 0.4f));
      }else if(gameManager.GetGameState().state == State.Challenges)
      {
        sequence.Insert(0, bgFade.DOFade(0, 0.4f));
      }

      sequence.Insert(0, window.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
      sequence.OnComplete(() => {
        window.OnHidePopup();
        window.SetActive(false);

        if(gameManager.GetGameState().state == State.Menu)
        {
          bgFade.gameObject.SetActive(false);
        }else if(gameManager.GetGameState().state == State.Tutorial)
        {
          bgFade.gameObject.SetActive(false);
        }else if(gameManager.GetGameState().state == State.Challenges)
        {
          bgFade.gameObject.SetActive(false);
        }
      });
    }

    #endregion

    #region WindowPopup(MessageBox)

    /// <summary>
    /// Public so other components can show the box after filling it through
    /// MessagePopupWindow.SetValues.
    /// </summary>
    public void AnimShowMessagePopup()
    {
      bool needAnimBG = !bgFadeWindowPopup.gameObject.activeSelf;

      Sequence sequence = DOTween.Sequence();

      messagePopupWindow.SetActive(true);
      messagePopupWindow.OnShowPopup();
      messagePopupWindow.RectTr.anchoredPosition = new Vector2(0, 1000);

      if(needAnimBG)
      {
        bgFadeWindowPopup.gameObject.SetActive(true);
        sequence.Insert(0, bgFadeWindowPopup.DOFade(0.6f, 0.4f));
      }

      sequence.Insert(0, messagePopupWindow.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));
    }

    /// <summary>
    /// Unlike AnimHidePopup, this always fades out and disables its own backdrop.
    /// </summary>
    public void AnimHideMessagePopup()
    {
      Sequence sequence = DOTween.Sequence();
      messagePopupWindow.RectTr.anchoredPosition = new Vector2(0, 0);

      sequence.Insert(0, bgFadeWindowPopup.DOFade(0, 0.4f));
      sequence.Insert(0, messagePopupWindow.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
      sequence.OnComplete(() => {
        messagePopupWindow.OnHidePopup();
        messagePopupWindow.SetActive(false);
        bgFadeWindowPopup.gameObject.SetActive(false);
      });
    }

    #endregion

    #region LoaderGrid Popup

    /// <summary>
    /// Stores the show sequence in sqShowWelcomeBack so AnimHideLoaderGridPopup can finish it.
    /// </summary>
    public void AnimShowLoaderGridPopup()
    {
      startShowWelcomeBackPopupTime = Time.time;

      bool needAnimBG = !bgFadeLoaderGridPopup.gameObject.activeSelf;
      sqShowWelcomeBack = DOTween.Sequence();
      loaderGridPopup.SetActive(true);
      loaderGridPopup.OnShowPopup();
      loaderGridPopup.RectTr.anchoredPosition = new Vector2(0, 1000);

      if(needAnimBG)
      {
        bgFadeLoaderGridPopup.gameObject.SetActive(true);
        sqShowWelcomeBack.Insert(0, bgFadeLoaderGridPopup.DOFade(0.6f, 0.4f));
      }

      sqShowWelcomeBack.Insert(0, loaderGridPopup.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));
    }

    public void AnimHideLoaderGridPopup()
    {
      // Kill(true) jumps the running show to its end, so its tweens do not fight the hide tweens
      // on the same RectTransform and image.
      if(sqShowWelcomeBack != null && sqShowWelcomeBack.IsPlaying()){
        sqShowWelcomeBack.Kill(true);
      }

      Sequence sequence = DOTween.Sequence();
      loaderGridPopup.RectTr.anchoredPosition = new Vector2(0, 0);

      sequence.Insert(0, bgFadeLoaderGridPopup.DOFade(0, 0.4f));
      sequence.Insert(0, loaderGridPopup.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
      sequence.OnComplete(() => {
        loaderGridPopup.OnHidePopup();
        loaderGridPopup.SetActive(false);
        bgFadeLoaderGridPopup.gameObject.SetActive(false);
      });
    }

    #endregion

    #region ReachedStar Popup

    /// <summary>
    /// Writes status 1 after starting the animation; it stays 1 until a hide succeeds, which lets a
    /// relaunch show the popup again.
    /// </summary>
    public void AnimShowReachedStarPopup()
    {
      startShowReachedStarPopupTime = Time.time;

      bool needAnimBG = !bgFadeReachedStarPopup.gameObject.activeSelf;

      Sequence sequence = DOTween.Sequence();

      reachedStarPopup.SetActive(true);
      reachedStarPopup.OnShowPopup();
      reachedStarPopup.RectTr.anchoredPosition = new Vector2(0, 1000);

      if(needAnimBG)
      {
        bgFadeReachedStarPopup.gameObject.SetActive(true);
        sequence.Insert(0, bgFadeReachedStarPopup.DOFade(0.6f, 0.4f));
      }

      sequence.Insert(0, reachedStarPopup.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));

      PlayerPrefs.SetInt(UIController.REACHED_STAR_POPUP_STATUS, 1);
    }

    /// <summary>
    /// True when the popup really closes, so that its reward is paid once per showing.
    /// </summary>
    public bool AnimHideReachedStarPopup()
    {
      // Close requests in the first second after showing, or once it has closed, are ignored, so
      // the stored status stays 1 and the popup stays up. For example, shown at t=10.0, a close at
      // t=10.8 does nothing and one at t=11.1 hides it.
      if(startShowReachedStarPopupTime + 1f < Time.time && PlayerPrefs.GetInt(UIController.REACHED_STAR_POPUP_STATUS, 0) == 1)
      {
        Sequence sequence = DOTween.Sequence();
        reachedStarPopup.RectTr.anchoredPosition = new Vector2(0, 0);

        sequence.Insert(0, bgFadeReachedStarPopup.DOFade(0, 0.4f));
        sequence.Insert(0, reachedStarPopup.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
        sequence.OnComplete(() => {
          reachedStarPopup.OnHidePopup();
          reachedStarPopup.SetActive(false);
          bgFadeReachedStarPopup.gameObject.SetActive(false);
        });

        // Both keys are cleared together, so a later launch neither shows the popup again nor
        // reuses its reward flag.
        PlayerPrefs.SetInt(UIController.REACHED_STAR_POPUP_STATUS, 0);
        PlayerPrefs.SetInt(UIController.REACHED_STAR_POPUP_RWD, 0);
        return true;
      }
      return false;
    }

    #endregion

    #region ShopStars Popup

    /// <summary>
    /// Besides animating, it reports a shop view and calls gameManager.OnShowShopStars, which
    /// AnimHideShopStarsPopup pairs with OnHideShopStars.
    /// </summary>
    public void AnimShowShopStarsPopup()
    {
      bool needAnimBG = !bgFadeShopStarsPopup.gameObject.activeSelf;

      Sequence sequence = DOTween.Sequence();

      shopStarsPopup.SetActive(true);
      shopStarsPopup.OnShowPopup();
      shopStarsPopup.RectTr.anchoredPosition = new Vector2(0, 1000);

      if(needAnimBG)
      {
        bgFadeShopStarsPopup.gameObject.SetActive(true);
        sequence.Insert(0, bgFadeShopStarsPopup.DOFade(0.6f, 0.4f));
      }

      sequence.Insert(0, shopStarsPopup.RectTr.DOAnchorPos(new Vector2(0, 0), 0.4f, false));

      GameAnalytics.Instance.TrackIAPShop();
      gameManager.OnShowShopStars();
    }

    /// <summary>
    /// If an ad was already watched in the popup it closes at once; otherwise, when the previous
    /// state is Menu, an interstitial plays first and the close runs in its callback.
    /// gameManager.OnHideShopStars is called immediately on every path, even before that
    /// interstitial ends.
    /// </summary>
    public void AnimHideShopStarsPopup()
    {
      if(shopStarsPopup.IsAlreadyLookedAd)
      {
        Sequence sequence = DOTween.Sequence();
        shopStarsPopup.RectTr.anchoredPosition = new Vector2(0, 0);

        sequence.Insert(0, bgFadeShopStarsPopup.DOFade(0, 0.4f));
        sequence.Insert(0, shopStarsPopup.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
        sequence.OnComplete(() => {
          shopStarsPopup.OnHidePopup();
          shopStarsPopup.SetActive(false);
          bgFadeShopStarsPopup.gameObject.SetActive(false);
        });
      }else
      {
        if(gameManager.GetPrevGameState().state == State.Menu)
        {
          PublishingService.Instance.ShowInSceneIntersitital(() => {
            Sequence sequence = DOTween.Sequence();
            shopStarsPopup.RectTr.anchoredPosition = new Vector2(0, 0);

            sequence.Insert(0, bgFadeShopStarsPopup.DOFade(0, 0.4f));
            sequence.Insert(0, shopStarsPopup.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
            sequence.OnComplete(() => {
              shopStarsPopup.OnHidePopup();
              shopStarsPopup.SetActive(false);
              bgFadeShopStarsPopup.gameObject.SetActive(false);
            });
          });
        }else
        {
          Sequence sequence = DOTween.Sequence();
          shopStarsPopup.RectTr.anchoredPosition = new Vector2(0, 0);

          sequence.Insert(0, bgFadeShopStarsPopup.DOFade(0, 0.4f));
          sequence.Insert(0, shopStarsPopup.RectTr.DOAnchorPos(new Vector2(0, 1000), 0.4f, false));
          sequence.OnComplete(() => {
            shopStarsPopup.OnHidePopup();
            shopStarsPopup.SetActive(false);
            bgFadeShopStarsPopup.gameObject.SetActive(false);
          });
        }
      }

      gameManager.OnHideShopStars();
    }

    #endregion

    #region Callback button

    /// <summary>
    /// Callbacks for UI buttons; most only request a state, and the state-change handler does the
    /// visual work.
    /// </summary>
    public void ChangeStateToMenu()
    {
      gameManager.SetGameState(new StateEntity(State.Menu));
    }

    public void RestartGame()
    {
      gameManager.Restart();
    }

    public void ChangeStateToShop()
    {
      gameManager.SetGameState(new StateEntity(State.SkinsShop));

      GameAnalytics.Instance.TrackIAPShop();
    }

    public void ChangeStateToPause()
    {
      gameManager.SetGameState(new StateEntity(State.Pause));
    }

    /// <summary>
    /// Refuses to pause with a negative click sound while the game is over or before launch has
    /// finished (isAlreadyLaunch).
    /// </summary>
    public void ChangeStateToPauseInGame()
    {
      if(gameManager.IsGameOver)
      {
        sound.PlaySound("UINegativeClick");
        return;
      }

      if(isAlreadyLaunch == false)
      {
        sound.PlaySound("UINegativeClick");
        return;
      }

      gameManager.SetGameState(new StateEntity(State.Pause));
      sound.PlaySound("UIClick");
    }

    public void ChangeStateToSettings()
    {
      gameManager.SetGameState(new StateEntity(State.Settings));

      GameAnalytics.Instance.TrackIAPShop();
    }

    /// <summary>
    /// Debounced: presses within 0.65 s of the last accepted one are ignored. Example: accepted at
    /// 5.0, a press at 5.5 is dropped and one at 5.7 counts. The timestamp is updated before any
    /// branch, so a rate-us close also starts the window.
    /// </summary>
    public void ChangeToPrevState()
    {
      if(lastChangePrevState + 0.65f < Time.time)
      {
        lastChangePrevState = Time.time;
        if(rateUs.ActiveSelf)
        {
          HideRateUsWindow();
          return;
        }

        // A pause opened from the no-more-moves state returns to Play rather than to NoMoreMoves.
        if(gameManager.GetGameState().state == State.Pause)
        {
          if(gameManager.GetPrevGameState().state == State.NoMoreMoves)
          {
            gameManager.SetGameState(new StateEntity(State.Play));
            return;
          }
        }

        // GameOver restarts and NoMoreMoves continues the game. Several states change only in an
        // interstitial callback, so the state stays the same until the ad closes.
        if(gameManager.GetGameState().state == State.GameOver)
        {
          gameManager.Restart();
        }else if(gameManager.GetGameState().state == State.NoMoreMoves)
        {
          gameManager.ContinueGameAfterNoMoreMoves();
        }else if(gameManager.GetGameState().state == State.Revive)
        {
          revive.OnCloseButtonClicked();
        }else if(gameManager.GetGameState().state == State.Pause)
        {
          PublishingService.Instance.ShowInSceneIntersitital(() => {
            gameManager.ChangePrevGameState();
          });
        }else if(gameManager.GetGameState().state == State.Gift)
        {
          // Leaving the gift popup shows an interstitial only when it was opened from the menu.
          if(gameManager.GetPrevGameState().state == State.Menu)
          {
            PublishingService.Instance.ShowInSceneIntersitital(() => {
              gameManager.ChangePrevGameState();
            });
          }else gameManager.ChangePrevGameState();
        }else if(gameManager.GetGameState().state == State.SkinsShop)
        {
          // A skins shop opened from pause goes back to Play after the interstitial, not to Pause.
          if(gameManager.GetPrevGameState().state == State.Pause)
          {
            PublishingService.Instance.ShowInSceneIntersitital(() => {
              gameManager.SetGameState(new StateEntity(State.Play));
            });
          }else gameManager.ChangePrevGameState();
        }else if(gameManager.GetGameState().state == State.DailyQuest)
        {
          PublishingService.Instance.ShowInSceneIntersitital(() => {
            gameManager.ChangePrevGameState();
          });
        }else if(gameManager.GetGameState().state == State.ChallengeFailed)
        {
          PublishingService.Instance.ShowInSceneIntersitital(() => {
            gameManager.SetGameState(new StateEntity(State.Challenges));
          });
        }else if(gameManager.GetGameState().state == State.FinishChallenge)
        {
          PublishingService.Instance.ShowInSceneIntersitital(() => {
            gameManager.SetGameState(new StateEntity(State.Challenges));
          });
        }else if(gameManager.GetGameState().state == State.Missions)
        {
          // Records whether the mission popup was closed while complete or not yet complete, then
          // returns to the previous state.
          if(ResourceManager.Instance.Mission.CurrentMission.IsCompleted)
          {
            GameAnalytics.Instance.TrackMissionCompletePopupClicks("close");
          }else
          {
            GameAnalytics.Instance.TrackMissionStartPopupClicks("close");
          }

          gameManager.ChangePrevGameState();
          return;
        }else gameManager.ChangePrevGameState();
      }
    }

    /// <summary>
    /// Always goes to Play after the interstitial, whatever state opened the skins shop.
    /// </summary>
    public void ClickCloseSkins()
    {
      PublishingService.Instance.ShowInSceneIntersitital(() => {
        gameManager.SetGameState(new StateEntity(State.Play));
      });
    }

    /// <summary>
    /// Enters RandomSkin only with at least 100 stars (99 does nothing); the stars are taken in the
    /// RandomSkin case of the state handler.
    /// </summary>
    public void ChangeStateToRndSkinShop()
    {
      if(ResourceManager.Instance.Stars - 100 >= 0)
        gameManager.SetGameState(new StateEntity(State.RandomSkin));
    }

    /// <summary>
    /// The rate-us backdrop is switched on instantly, while AnimShowPopup may also fade the shared
    /// backdrop in.
    /// </summary>
    public void ShowRateUsWindow()
    {
      bgFadeRateUs.gameObject.SetActive(true);
      AnimShowPopup(rateUs);
    }

    /// <summary>
    /// Called by Update and ChangeToPrevState before any state handling, so rate-us closes without
    /// a state change.
    /// </summary>
    public void HideRateUsWindow()
    {
      bgFadeRateUs.gameObject.SetActive(false);
      AnimHidePopup(rateUs);
    }

    public void HideReviveWindow()
    {
      AnimHidePopup(revive);
    }

    public void HideNoMoreMovesWindow()
    {
      AnimHidePopup(noMoreMoves);
    }

    /// <summary>
    /// Two-button confirm. The first callback closes the box, shows a scene-transition
    /// interstitial, then goes to Menu and tracks the interstitial; the second callback only closes
    /// the box.
    /// </summary>
    public void ShowRestartGameConfirmPopup()
    {
      messagePopupWindow.SetValues(UIMessagePopup.MessageType.TwoBtn, Lang.LangManager.Instance.Get("YouWantToRestart"),
        () => {
          AnimHideMessagePopup();

          PublishingService.Instance.ShowSceneTransitionInterstitial(() => {
            gameManager.SetGameState(new StateEntity(State.Menu));

            GameAnalytics.Instance.TrackInterstitial();
          });
        }, () => {
          AnimHideMessagePopup();
        });

      AnimShowMessagePopup();
    }

    public void HideMessagePopup()
    {
      AnimHideMessagePopup();
    }

    /// <summary>
    /// Shares only once a screenshot exists, sending the localized share text and that texture to
    /// the native share dialog.
    /// </summary>
    public void SocialShare()
    {
      if(GameManager.CurrTextureScreenshot != null)
      {
        string shareText = Lang.LangManager.Instance.Get("ShareNativeText") + " https://play.google.com/store/apps/details?id=com.example.puzzlegame";
        FMNativeUtils.Instance.OpenShareDialog(shareText, string.Empty, GameManager.CurrTextureScreenshot);
      }
    }

    /// <summary>
    /// When offline, shows a one-button message whose two callbacks both just close it; otherwise
    /// it opens the publisher's app shelf.
    /// </summary>
    public void OnMoreAppsButtonClicked()
    {
      if(Application.internetReachability == NetworkReachability.NotReachable)
      {
        MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, LangManager.Instance.Get("NoInternetConnection"),
                                     () => { AnimHideMessagePopup(); },
                                     () => { AnimHideMessagePopup(); });
        AnimShowMessagePopup();
      }else
      {
        PublishingService.Instance.ShowAppShelf();
      }
    }

    #endregion

    #region Event Banner PublishService

    /// <summary>
    /// Time.timeScale 0 freezes scaled-time gameplay while the session-start screen is up; the
    /// hidden event sets it back to 1.
    /// </summary>
    private void PublishingService_OnSessionStartShown()
    {
      Time.timeScale = 0;
    }

    private void PublishingService_OnSessionStartHidden()
    {
      Time.timeScale = 1;
    }
    #endregion
  }
}
