using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The summon: SummonTypeChoice takes the gold or plays the ad, then this gives a champion of the
/// summon type's quality (a regular summon's by the player's SummonLevels entry), unlocked or counted as
/// a duplicate, with its award popup. It also offers converting duplicate champions to gold.
/// </summary>
public class SummonScreen : UIScreen
{
    [SerializeField] private SummonTypeChoice m_summonTypeChoice;
    /// <summary>The quality a regular summon gives at each SummonLevels entry.</summary>
    [SerializeField] private UnlockableItem.Quality[] m_regularSummonQualities;
    [SerializeField] private UnlockableItem.Quality m_ultraSummonQuality = UnlockableItem.Quality.Legendary;
    /// <summary>Who the award popups name: no match played, so no stars or score.</summary>
    [SerializeField] private PlayerBase m_awardPlayer;
    [SerializeField] private TextMeshProUGUI m_coins;
    [SerializeField] private GameObject m_coinReceiving;
    [SerializeField] private GameObject m_coinFinished;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        m_summonTypeChoice.OnSelection = OnSummonSelected;
        m_coins.text = PlayerProgression.Gold.ToString();
        MessageSystem.Receive(Message.AllPopupsComplete, OnAllPopupsComplete);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.AllPopupsComplete, OnAllPopupsComplete);
    }

    private void OnSummonSelected(string summonType)
    {
        UnlockableItem.Quality quality = m_ultraSummonQuality;
        if (summonType == "regular")
        {
            int entry = 0;
            for (int i = 0; i < GameConfig.Instance.SummonLevels.Length; i++)
            {
                if (PlayerProgression.Level >= GameConfig.Instance.SummonLevels[i])
                {
                    entry = i;
                }
            }
            quality = m_regularSummonQualities[entry];
        }
        List<AssetID> champions = ContentManager.Instance.GetAllIDsForType(ContentManager.Type.Champion);
        champions.RemoveAll(id => ContentManager.Instance.GetItemQuality(id) != quality);
        AssetID summoned = champions[Random.Range(0, champions.Count)];
        Logger.Log(string.Format("Summoned {0} ({1})", summoned, summonType));
        ResultsScreen.Award(summoned);
        m_coins.text = PlayerProgression.Gold.ToString();
        MessageSystem.Send(Message.SaveDataChanged);
        MessageSystem.Send(Message.ShowPopup, ResultsScreen.AwardPopup(m_awardPlayer, summoned));
    }

    public void OnConvertDupesPressed()
    {
        Dictionary<AssetID, int> duplicates = new Dictionary<AssetID, int>();
        foreach (AssetID id in ContentManager.Instance.GetAllIDsForType(ContentManager.Type.Champion))
        {
            if (PlayerProgression.GetUnlockCount(id) > 1)
            {
                duplicates[id] = PlayerProgression.GetUnlockCount(id);
            }
        }
        if (duplicates.Count > 0)
        {
            MessageSystem.Send(Message.ShowPopup, new ConvertDupesPopupInitData(duplicates, m_coinReceiving, m_coinFinished, m_coins));
        }
    }

    /// <summary>Duplicates converted to gold are saved once their popup has gone.</summary>
    private void OnAllPopupsComplete(object data)
    {
        MessageSystem.Send(Message.SaveDataChanged);
    }
}
