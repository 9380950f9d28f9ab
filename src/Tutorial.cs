/// <summary>
/// The tutorials. TutorialManager keys PlayerPrefs and its prefabs by the value, so the order stays.
/// </summary>
public enum Tutorial
{
    ScreenSpace,
    ActionZone,
    HitTheBeat,
    Damage,
    TheFightPhase,
    Collection,
    ProfilePicture
}
