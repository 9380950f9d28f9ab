/// <summary>
/// A live challenge between members of a group: a private match that one member hosts and another joins.
/// </summary>
public class ChallengeMatch
{
    public enum State
    {
        invalid
    }

    public State CurrentState;
}
