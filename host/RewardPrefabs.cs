/*
 * Builds the reward-related screens and popups. RegisterResources registers one results screen for
 * each value of ResultsScreen.Outcome, plus the Summon screen. Popups returns the reward popups
 * that Prefabs.PopupManager appends to its list. The private helpers Texts and Award bind text
 * fields to children named after each field minus its m_ prefix, so adding a field means adding a
 * child with the matching name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The rewards' prefabs: the results screens with the multiplayer bar, the Summon screen, and the award,
/// disc and duplicate popups.
/// </summary>
public static class RewardPrefabs
{
    public static void RegisterResources()
    {
        // There is one screen per Outcome value. foreach gives each iteration its own outcome
        // variable, so each prefab's callback stores its own value in m_outcome; an outcome named
        // X registers Screens/XResults.
        foreach (ResultsScreen.Outcome outcome in Enum.GetValues(typeof(ResultsScreen.Outcome)))
        {
            string name = outcome + "Results";
            Resources.Register("Screens/" + name, Prefabs.ScreenPrefab<ResultsScreen>(name, screen =>
            {
                Inspector.Set(screen, "m_outcome", outcome);
                MultiplayerTopBar bar = Inspector.Child<MultiplayerTopBar>(screen.transform, "MultiplayerBar");
                // The bar is tagged MultiplayerBar so it can be found by that tag.
                bar.gameObject.tag = "MultiplayerBar";
                // The disc count text is a child of Discs, not of the bar itself.
                GameObject discs = Inspector.Child(bar.transform, "Discs");
                Inspector.Set(bar, "m_discs", discs);
                Inspector.Set(bar, "m_numDiscs", Inspector.Child<TextMeshProUGUI>(discs.transform, "NumDiscs"));
                // Texts maps m_level to a child named level, m_numberOfWins to numberOfWins, and
                // m_coins to coins.
                Texts(bar, "m_level", "m_numberOfWins", "m_coins");
            }));
        }
        Resources.Register("Screens/Summon", Prefabs.ScreenPrefab<SummonScreen>("Summon", Summon));
    }

    private static void Summon(SummonScreen screen)
    {
        Transform t = screen.transform;
        SummonTypeChoice choice = Inspector.Child<SummonTypeChoice>(t, "SummonTypeChoice");
        // Regular and Ultra call the same handler with regular or ultra as its argument, and the
        // free button passes regular to the free handler.
        Button regular = Inspector.Button(choice.transform, "Regular", choice, "OnPaidSummonTypePressed", "regular");
        Button ultra = Inspector.Button(choice.transform, "Ultra", choice, "OnPaidSummonTypePressed", "ultra");
        Inspector.Set(choice, "m_summonButtons", new[] { regular, ultra });
        Inspector.Set(choice, "m_freeButtons", new[] { Inspector.Button(choice.transform, "FreeRegular", choice, "OnFreeSummonTypePressed", "regular").gameObject });
        // These arrays pair by index, with regular at 0 and ultra at 1 for timers, costs and timer
        // buttons; their children are found under the screen, not under the choice.
        Inspector.Set(choice, "m_timers", new[] { Inspector.Child<TextMeshProUGUI>(t, "Timer"), Inspector.Child<TextMeshProUGUI>(t, "UltraTimer") });
        Inspector.Set(choice, "m_summonCost", new[] { Inspector.Child<TextMeshProUGUI>(t, "RegularCost"), Inspector.Child<TextMeshProUGUI>(t, "UltraCost") });
        Inspector.Set(choice, "m_timerButtons", new[] { Inspector.Child(t, "TimerButton"), Inspector.Child(t, "UltraTimerButton") });
        Inspector.Set(choice, "m_unavailableButtons", new[] { Inspector.Child(t, "FreeUnavailable") });
        Inspector.Set(choice, "m_regularSummonGuaranteedItems", new[] { Inspector.Child(t, "GuaranteedCommon"), Inspector.Child(t, "GuaranteedRare"), Inspector.Child(t, "GuaranteedEpic") });
        // The insufficient-gold tag is a TextMesh Pro rich-text colour tag.
        Inspector.Set(choice, "m_insufficientGoldTag", "<color=red>");
        Inspector.Set(screen, "m_summonTypeChoice", choice);
        // The regular summon's qualities run Common, Rare, Epic, in the same order as the three
        // Guaranteed children set above.
        Inspector.Set(screen, "m_regularSummonQualities", new[] { UnlockableItem.Quality.Common, UnlockableItem.Quality.Rare, UnlockableItem.Quality.Epic });
        PlayerBase awardPlayer = Inspector.Child<PlayerBase>(t, "AwardPlayer");
        // The award player starts switched off in the prefab.
        awardPlayer.gameObject.SetActive(false);
        // m_pointsPerHit is an array of four zeros.
        Inspector.Set(awardPlayer, "m_pointsPerHit", new int[4]);
        Inspector.Set(screen, "m_awardPlayer", awardPlayer);
        Texts(screen, "m_coins");
        Inspector.Set(screen, "m_coinReceiving", Inspector.Child(t, "CoinReceiving"));
        Inspector.Set(screen, "m_coinFinished", Inspector.Child(t, "CoinFinished"));
        Inspector.Button(t, "ConvertDupes", screen, "OnConvertDupesPressed");
        Inspector.Button(t, "Back", screen, "RequestScreenBack");

        // The summons counter is a child of the screen and has its own refresh rate of 1.
        SummonButton summons = Inspector.Child<SummonButton>(t, "SummonsAvailable");
        Inspector.Set(summons, "m_summonsAvailableText", Inspector.Child<TextMeshProUGUI>(summons.transform, "Count"));
        Inspector.Set(summons, "m_summonsAvailableObjects", new[] { Inspector.Child(summons.transform, "Available") });
        Inspector.Set(summons, "m_summonsNotAvailableObjects", new[] { Inspector.Child(summons.transform, "NotAvailable") });
        Inspector.Set(summons, "m_glowObject", Inspector.Child(summons.transform, "Glow"));
        Inspector.Set(summons, "m_refreshRate", 1f);
    }

    /// <summary>PopupManager's popups for the rewards, each closed by its Collect button.</summary>
    public static Popup[] Popups()
    {
        return new Popup[]
        {
            Prefabs.ChoicePopup<GoldPopup>(PopupType.GoldAwarded, Gold),
            Prefabs.ChoicePopup<CompletionBonusPopup>(PopupType.CompletionBonus, Gold),
            Prefabs.ChoicePopup<ChampionPopup>(PopupType.ChampionAwarded, popup => Award(popup, "m_picture", "m_name")),
            Prefabs.ChoicePopup<CharacterPopup>(PopupType.CharacterAwarded, popup =>
            {
                Inspector.Set(popup, "m_picture", Inspector.Child<SVGImporter.SVGImage>(popup.transform, "Picture"));
                Inspector.Button(popup.transform, "Collect", popup, "UserDismissedButtonHandler");
            }),
            Prefabs.ChoicePopup<ArenaPopup>(PopupType.ArenaAwarded, popup => Award(popup, "m_picture", "m_name")),
            Prefabs.ChoicePopup<DifficultyUnlockPopup>(PopupType.DifficultyAwarded, popup => Award(popup, "m_image", "m_trackName", "m_trackAuthor", "m_difficultyUnlockedString")),
            Prefabs.ChoicePopup<DiscUpPopup>(PopupType.DiscUp, popup =>
            {
                Inspector.Set(popup, "m_collectPause", 1f);
                Inspector.Set(popup, "m_disc", Inspector.Child(popup.transform, "Disc"));
                Inspector.Button(popup.transform, "Collect", popup, "OnCollect");
            }),
            Prefabs.ChoicePopup<DiscDownPopup>(PopupType.DiscDown, popup =>
            {
                Inspector.Set(popup, "m_collectPause", 1f);
                Inspector.Button(popup.transform, "Collect", popup, "OnCollect");
            }),
            Prefabs.ChoicePopup<ConvertDupesPopup>(PopupType.ConvertDupes, popup =>
            {
                // The number and value rows follow GameConfig.Instance.DupeValues, so
                // GameConfig.Instance must be set before Popups runs. With three values, the
                // children are Number0 to Number2 and Value0 to Value2.
                TextMeshProUGUI[] numbers = new TextMeshProUGUI[GameConfig.Instance.DupeValues.Length];
                TextMeshProUGUI[] values = new TextMeshProUGUI[numbers.Length];
                for (int i = 0; i < numbers.Length; i++)
                {
                    numbers[i] = Inspector.Child<TextMeshProUGUI>(popup.transform, "Number" + i);
                    values[i] = Inspector.Child<TextMeshProUGUI>(popup.transform, "Value" + i);
                }
                Inspector.Set(popup, "m_heroNumbers", numbers);
                Inspector.Set(popup, "m_heroValues", values);
                Texts(popup, "m_totalNumber", "m_totalValue");
                GoldCoinRewardEffect effect = Inspector.Child<GoldCoinRewardEffect>(popup.transform, "CoinEffect");
                // The coin prefab has no callback and only a RectTransform.
                Inspector.Set(effect, "m_coinPrefab", StandInEngine.Prefab("Coin", null, typeof(RectTransform)));
                Inspector.Set(popup, "m_coinEffect", effect);
                Inspector.Button(popup.transform, "Confirm", popup, "OnConfirmPressed");
                Inspector.Button(popup.transform, "Cancel", popup, "OnCancelPressed");
            }),
        };
    }

    /// <summary>
    /// This is also used for CompletionBonusPopup, which works only because that class derives from
    /// GoldPopup.
    /// </summary>
    private static void Gold(GoldPopup popup)
    {
        Texts(popup, "m_stars", "m_score", "m_normalCoins", "m_bonusCoins");
        Inspector.Button(popup.transform, "Collect", popup, "UserDismissedButtonHandler");
    }

    /// <summary>An award popup: its picture, its texts and a Collect button.</summary>
    private static void Award(Popup popup, string picture, params string[] texts)
    {
        // Every award picture is an Image child named Picture. The character popup alone uses an
        // SVGImage, so it is built without this helper.
        Inspector.Set(popup, picture, Inspector.Child<Image>(popup.transform, "Picture"));
        Texts(popup, texts);
        Inspector.Button(popup.transform, "Collect", popup, "UserDismissedButtonHandler");
    }

    /// <summary>Text fields, each on a child named after the field.</summary>
    private static void Texts(Component target, params string[] fields)
    {
        foreach (string field in fields)
        {
            // Substring(2) drops the first two characters, so each field must carry a
            // two-character prefix such as m_, and a field name shorter than two characters
            // throws.
            Inspector.Set(target, field, Inspector.Child<TextMeshProUGUI>(target.transform, field.Substring(2)));
        }
    }
}
