using UnityEngine;

/// <summary>
/// The battle HUD, shown and hidden by Message.ShowGameplayUI and HideGameplayUI, with each player's
/// ability texts.
/// </summary>
public class GameplayUI : MonoBehaviour
{
    public AbilityText[] AbilityText;
    public AbilityText[] AbilityTextSecondary;

    [SerializeField] private GameObject m_root;

    private void Awake()
    {
        MessageSystem.Receive(Message.ShowGameplayUI, OnShow);
        MessageSystem.Receive(Message.HideGameplayUI, OnHide);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ShowGameplayUI, OnShow);
        MessageSystem.StopReceiving(Message.HideGameplayUI, OnHide);
    }

    private void OnShow(object data)
    {
        m_root.SetActive(true);
    }

    private void OnHide(object data)
    {
        m_root.SetActive(false);
    }
}
