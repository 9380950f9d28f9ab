using UnityEngine;
using TMPro;

/// <summary>
/// Shows the gold awarded for a match with its stars and score: the normal coins and the bonus coins.
/// </summary>
public class GoldPopup : Popup
{
    [SerializeField] private TextMeshProUGUI m_stars;
    [SerializeField] private TextMeshProUGUI m_score;
    [SerializeField] private TextMeshProUGUI m_normalCoins;
    [SerializeField] private TextMeshProUGUI m_bonusCoins;

    public override void Initialise(PopupInitData initData)
    {
        base.Initialise(initData);
        GoldPopupInitData goldInit = (GoldPopupInitData)initData;
        m_stars.text = goldInit.StarRating.ToString();
        m_score.text = goldInit.PointsAwarded.ToString();
        m_normalCoins.text = goldInit.NormalCoinsAwarded.ToString();
        m_bonusCoins.text = goldInit.BonusCoinsAwarded.ToString();
    }
}
