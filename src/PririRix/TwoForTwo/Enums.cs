namespace PririRix.TwoForTwo
{
    /// <summary>
    /// Game screen state. Play comes first: GetGameState answers default(StateEntity) until the
    /// first SetGameState, and a launch that is not in Menu then opens the saved-board loader.
    /// </summary>
    public enum State
    {
        Play,
        Pause,
        Menu,
        GameOver,
        NoMoreMoves,
        Revive,
        Settings,
        SkinsShop,
        Tutorial,
        Gift,
        DailyQuest,
        GameModes,
        Missions,
        Challenges,
        FinishChallenge,
        ChallengeFailed,
        LoaderGrid,
        StartedPack,
        RandomSkin,
        Map
    }

    /// <summary>
    /// Stored as an int in Challenge.type, so new members go at the end.
    /// </summary>
    public enum ChallengeType
    {
        ReachNumberX,
        ReachNumberXInYMoves,
        ReachNumberXInLessThanYSeconds,
        JamBoard,
        JamBoardOnXMoves,
        JamBoardInLessThanXSeconds,
        ConnectXAmountOfYNumberInOneMove,
        MoveDownNumberX
    }

    public enum ChallengesTypeVerification
    {
        MatchDot,
        JamBoard
    }

    public enum DailyQuestState
    {
        InProgress,
        Reward,
        Timeout
    }

    public enum MissionType
    {
        CollectCoinsInTotal,
        CollectCoinsIn1Run,
        MatchDotsInTotal,
        MatchDotsIn1Run,
        ConnectPointsInOneLine,
        MatchDotsInOneLine,
        UseBoostersInTotal,
        UseBoostersIn1Run,
        UseHammerPowerUp,
        UseNewSkin,
        Play3x3Mode
    }

    public enum MissionTypeVerification
    {
        Coins,
        MatchDot,
        Booster,
        Skin,
        PlayGameMode
    }

    /// <summary>
    /// Passed to missions as an int; the hammer mission waits for HammerPowerUp.
    /// </summary>
    public enum MissionsTypeBoosters
    {
        X2PowerUp = 0,
        HammerPowerUp = 1,
        ShufflePowerUp = 2
    }

    /// <summary>
    /// Ad placements, sent as their names, so they are spelled as the analytics expects.
    /// </summary>
    public enum GAEvent
    {
        SHOP_STARS_25,
        REVIVE,
        no_ads
    }
}
