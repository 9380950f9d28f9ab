using UnityEngine;

/// <summary>
/// A part of the frame around the screens (the front end's logo, title bar, background and social
/// buttons; the gameplay background) that a message shows or hides: with a bool payload it shows or
/// hides, with none it shows; any of m_hideMessages hides it.
/// </summary>
public class ShowOnMessage : MonoBehaviour
{
    [SerializeField]
    private Message m_message;
    [SerializeField]
    private Message[] m_hideMessages = new Message[0];

    // Awake and OnDestroy rather than OnEnable and OnDisable, so that it still hears while hidden.
    private void Awake()
    {
        MessageSystem.Receive(m_message, OnShow);
        foreach (Message message in m_hideMessages)
        {
            MessageSystem.Receive(message, OnHide);
        }
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(m_message, OnShow);
        foreach (Message message in m_hideMessages)
        {
            MessageSystem.StopReceiving(message, OnHide);
        }
    }

    private void OnShow(object data)
    {
        gameObject.SetActive(data == null || (bool)data);
    }

    private void OnHide(object data)
    {
        gameObject.SetActive(false);
    }
}
