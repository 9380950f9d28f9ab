/// <summary>
/// The messages that parts of the game send one another through MessageSystem.
/// </summary>
public enum Message
{
    // Front end chrome (bool payload: show or hide)
    ShowFELogo,
    ShowFENewsTicker,
    ShowFETitleBar,
    ShowFEBackground,
    ShowFELeftSocialButtons,
    ShowFERightSocialButtons,
    ShowFEGroupSocialButtons,
    ShowTitleBarButtons,

    // Popups and saving
    ShowPopup,
    AllPopupsComplete,
    SaveDataChanged,
    GroupDataUpdated,

    // Battle flow
    ShowGameplayBackground,
    HideGameplayBackground,
    ShowGameplayUI,
    HideGameplayUI,
    ResetPlayers,
    CountdownStarted,
    CountdownComplete,
    TriggerDanceCountdown,
    TriggerPowerUpCountdown,
    DeactivateBeastCameras,
    PlayerHitNoteVFX,
    NewComboLevelAchieved,
    ApplyDamage,
    HeroAttackComplete,
    TriggerSlowDown,
    CancelSlowDown,
    PlayerWon,
    PlayerWonByKO,
    TriggerWinLoseCam,
    Pause,
    LostConnection,
    QuitGame,
    RetryGame,

    // Gameplay audio
    SFX_KO,
    SFX_YouWin,
    SFX_YouLose,
    SFX_Draw,
    SFX_StartCrowdWin,
    SFX_StartCrowdLose,
    SFX_StartCrowdDraw,
    SFX_StopCrowd,
    SFX_StartBulletTime,
    SFX_StopBulletTime
}
