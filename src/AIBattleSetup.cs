using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets up a battle against the AI on a random track: the AI's looks (slot 0) come from the single-player
/// values for the track, or from the player's own unlocked content; then the avatar.
/// </summary>
public class AIBattleSetup : UIScreen
{
    public void OnOpponentSelected(bool fromSinglePlayerValues)
    {
        PlayForwardSound();

        GameData data = GameData.Instance;
        Utils.GenerateRandomTrack();
        if (fromSinglePlayerValues)
        {
            SinglePlayerValues values = Resources.Load<GameObject>("Singleplayer/SinglePlayerValues").GetComponent<SinglePlayerValues>();
            values.GetOpponentValues(data.CurrentTrack, out data.Characters[0], out data.Champions[0], out data.Arenas[0]);
        }
        else
        {
            data.Characters[0] = RandomUnlocked(ContentManager.Type.Character);
            data.Champions[0] = RandomUnlocked(ContentManager.Type.Champion);
            data.Arenas[0] = RandomUnlocked(ContentManager.Type.Arena);
        }

        RequestScreenChange("Personalise");
    }

    private static AssetID RandomUnlocked(ContentManager.Type type)
    {
        List<AssetID> unlocked = PlayerProgression.GetUnlockedItems(type);
        return unlocked[Random.Range(0, unlocked.Count)];
    }
}
