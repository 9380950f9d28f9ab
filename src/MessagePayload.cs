/// <summary>
/// The data sent with the battle's messages.
/// </summary>
public static class MessagePayload
{
    /// <summary>Message.PlayerHitNoteVFX: a player hit (or missed) a note with this quality.</summary>
    public class HitAccuracy
    {
        public int PlayerIndex;
        public GameData.HitQuality Quality;

        public HitAccuracy(int playerIndex, GameData.HitQuality quality)
        {
            PlayerIndex = playerIndex;
            Quality = quality;
        }
    }

    /// <summary>Message.ApplyDamage: an attack landed on a player, who reacts with the animation.</summary>
    public class HitEvent
    {
        public int PlayerIndexToHit;
        public BeastAnimation Animation;

        public HitEvent(int playerIndexToHit, BeastAnimation animation)
        {
            PlayerIndexToHit = playerIndexToHit;
            Animation = animation;
        }
    }

    /// <summary>Message.NewComboLevelAchieved.</summary>
    public class ComboLevelData
    {
        public int PlayerIndex;
        public int ComboLevel;

        public ComboLevelData(int playerIndex, int comboLevel)
        {
            PlayerIndex = playerIndex;
            ComboLevel = comboLevel;
        }
    }
}
