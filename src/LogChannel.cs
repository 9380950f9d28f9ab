/// <summary>
/// The subsystem a log line comes from; Logger prefixes the line with it.
/// </summary>
public enum LogChannel
{
    Abilities,
    Accounts,
    Ads,
    AssetBundles,
    Audio,
    DamageResolver,
    Localisation,
    Networking,
    ODR
}
