/*
 * On entering the screen, it adds the match's rewards to PlayerProgression, collects one popup per
 * reward in a list, then asks for a save and sends the popups in the order they were added. When
 * the popup system reports that all popups are done, OnAllPopupsComplete asks for the FrontEnd
 * state. The popups read PlayerProgression after every change is made, so they show the new
 * totals.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results after a match (WinResults, LoseResults, DrawResults): awards the local player's play
/// (gold by stars, the character's coin bonus, a win's completion bonus, wins and level, the track's
/// unlocks for its stars, online discs), saves, shows the award popups and returns to the front end.
/// </summary>
public class ResultsScreen : UIScreen
{
    public enum Outcome
    {
        Win,
        Lose,
        Draw
    }

    /// <summary>
    /// Set per screen object, so each results screen always awards one fixed outcome.
    /// </summary>
    [SerializeField] private Outcome m_outcome;
    [SerializeField] private int m_coinsPerStar = 20;
    [SerializeField] private int m_completionBonus = 50;
    [SerializeField] private int m_winsPerLevel = 5;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        MessageSystem.Receive(Message.AllPopupsComplete, OnAllPopupsComplete);

        GameData data = GameData.Instance;
        // The player with m_playerIndex 1 is the one rewarded, matching data.Characters[1] below.
        // Array.Find gives null when no such player exists, and the next use of player would then
        // throw.
        PlayerBase player = System.Array.Find(FindObjectsOfType<PlayerBase>(), p => p.m_playerIndex == 1);
        List<PopupInitData> popups = new List<PopupInitData>();

        int coins = player.NumStars * m_coinsPerStar;
        CharacterContent character = ContentManager.Instance.GetItem(data.Characters[1]) as CharacterContent;
        // Integer arithmetic that rounds down: 3 stars give 3 × 20 = 60 coins, and a 25 percent
        // bonus adds 60 × 25 / 100 = 15. With no character content, the bonus is 0.
        int bonus = character == null ? 0 : coins * character.CoinBonusPercent / 100;
        PlayerProgression.Gold += coins + bonus;
        // The popup gets the base coins and the bonus separately, while Gold has already taken
        // their sum.
        popups.Add(new GoldPopupInitData(player, coins, bonus));

        if (m_outcome == Outcome.Win)
        {
            PlayerProgression.Gold += m_completionBonus;
            popups.Add(new CompletionBonusPopupInitData(player, m_completionBonus));
            PlayerProgression.NumberOfWins++;
            // The level is worked out again from the total wins, not stepped up. With
            // m_winsPerLevel at 5, wins 0 to 4 give level 1 and wins 5 to 9 give level 2.
            // m_winsPerLevel must be above zero here.
            PlayerProgression.Level = 1 + PlayerProgression.NumberOfWins / m_winsPerLevel;
            Unlocks unlocks = ContentManager.Instance.GetComponent<Unlocks>();
            foreach (AssetID id in unlocks.GetUnlocksForTrack(data.CurrentTrackWithDifficulty, player.NumStars))
            {
                // Award is true only for an item unlocked for the first time, so a repeat unlock
                // raises its count without showing a popup.
                if (Award(id))
                {
                    popups.Add(AwardPopup(player, id));
                }
            }
        }

        bool online = data.CurrentMode == GameData.GameMode.OnlineDuel || data.CurrentMode == GameData.GameMode.LiveChallenge || data.CurrentMode == GameData.GameMode.RecordingAsyncChallenge;
        // A win in one of the three online modes adds a disc. A loss takes one away only while the
        // count is above zero, so the count never goes negative. A draw leaves it as it is.
        if (online && m_outcome == Outcome.Win)
        {
            PlayerProgression.NumDiscs++;
            popups.Add(new DiscUpPopupInitData(PlayerProgression.NumDiscs, PlayerProgression.Level, PlayerProgression.Gold, player.TotalScore, PlayerProgression.NumberOfWins));
        }
        else if (online && m_outcome == Outcome.Lose && PlayerProgression.NumDiscs > 0)
        {
            PlayerProgression.NumDiscs--;
            popups.Add(new DiscDownPopupInitData(PlayerProgression.NumDiscs, PlayerProgression.Level, PlayerProgression.Gold, player.TotalScore, PlayerProgression.NumberOfWins));
        }

        Logger.Log(string.Format("Results: {0}, {1} stars, {2} points, {3} gold", m_outcome, player.NumStars, player.TotalScore, PlayerProgression.Gold));
        // The save is asked for once, after every change above has been made.
        MessageSystem.Send(Message.SaveDataChanged);
        foreach (PopupInitData popup in popups)
        {
            MessageSystem.Send(Message.ShowPopup, popup);
        }
    }

    private void OnDestroy()
    {
        // The handler is removed only when the object is destroyed, not in OnScreenExit.
        MessageSystem.StopReceiving(Message.AllPopupsComplete, OnAllPopupsComplete);
    }

    public override void OnScreenExit()
    {
        MessageSystem.Send(Message.SFX_StopCrowd);
        base.OnScreenExit();
    }

    private void OnAllPopupsComplete(object data)
    {
        RequestStateChange("FrontEnd");
    }

    /// <summary>Unlocks the item, or counts one more of an item already unlocked; true if it was new.</summary>
    public static bool Award(AssetID id)
    {
        // An item already unlocked counts one more instead of being unlocked again.
        if (PlayerProgression.IsItemUnlocked(id))
        {
            PlayerProgression.SetUnlockCount(id, PlayerProgression.GetUnlockCount(id) + 1);
            return false;
        }
        PlayerProgression.UnlockItem(id);
        return true;
    }

    /// <summary>The popup that shows the item awarded; a track's item is one of its difficulties.</summary>
    public static PopupInitData AwardPopup(PlayerBase player, AssetID id)
    {
        // Gold is read at call time, so it already includes this match's coins.
        int gold = PlayerProgression.Gold;
        switch (ContentManager.Instance.GetItem(id).Type)
        {
            case ContentManager.Type.Champion:
                return new ChampionPopupInitData(player, id, gold);
            case ContentManager.Type.Character:
                return new CharacterPopupInitData(player, id, gold);
            case ContentManager.Type.Arena:
                return new ArenaPopupInitData(player, id, gold);
            default:
                // Every type other than these three is taken as a track, and the id's Variant is
                // turned into the difficulty that was unlocked.
                return new DifficultyUnlockPopupInitData(player, id, Utils.ConvertAssetVariantToDifficulty(id.Variant), gold);
        }
    }
}
