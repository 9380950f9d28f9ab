/// <summary>
/// The kinds of popup. PopupManager shows the queued popup with the lowest value first, so the order
/// here is the priority.
/// </summary>
public enum PopupType
{
    GenericError,
    PauseMenu,
    GenericInfo,
    Login,
    LoginFailed,
    EnterName,
    Challenge,
    CreateOrJoinGroup,
    CreateGroup,
    CreateGroupSuccess,
    GroupAuthenticate,
    JoinGroup,
    JoinGroupSuccess,
    ConfirmGroupMemberAction,
    ConvertDupes,
    DiscUp,
    DiscDown,
    GoldAwarded,
    CompletionBonus,
    ChampionAwarded,
    CharacterAwarded,
    ArenaAwarded,
    DifficultyAwarded
}
