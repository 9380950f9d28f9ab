/// <summary>
/// What a beast's animator plays, each a trigger of the same name: attacks from weakest to strongest, the
/// final blow, the hit reactions and the knock-out.
/// </summary>
public enum BeastAnimation
{
    Idle,
    Attack1,
    Attack2,
    Attack3,
    Attack4,
    Attack5,
    FinalBlow,
    Hit,
    BigHit,
    KO
}
