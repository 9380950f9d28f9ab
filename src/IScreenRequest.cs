/// <summary>
/// What a screen may ask of the state that holds it (UIState implements it).
/// </summary>
public interface IScreenRequest
{
    void RequestScreenChange(string screenName);

    void RequestScreenBack();
}
