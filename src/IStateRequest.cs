/// <summary>
/// What a screen may ask of the game's state machine (Game implements it).
/// </summary>
public interface IStateRequest
{
    void RequestStateChange(string stateName);

    void RequestStateChange(string stateName, string screenName);
}
