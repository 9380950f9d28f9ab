/// <summary>
/// A live challenge between members of a group: a private match that one member hosts and another joins.
/// </summary>
public class ChallengeMatch
{
    public enum State
    {
        invalid,
        posted,
        accepted
    }

    public State CurrentState;

    /// <summary>The server's record of the posted challenge (a global entity), removed once it is accepted.</summary>
    public string EntityID;
}
