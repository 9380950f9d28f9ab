using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base of every popup that PopupManager shows. It slides in through its ease-in transitions when
/// initialised; once dismissed it slides out, and it is complete when nothing is still moving.
/// </summary>
public class Popup : MonoBehaviour
{
    /// <summary>The kind of popup this prefab shows; PopupManager matches it with PopupInitData.Type.</summary>
    public PopupType Type;

    [SerializeField]
    protected AudioClip m_buttonSound;

    protected PopupInitData m_initData;

    /// <summary>Set when the player closed the popup with one of its buttons.</summary>
    protected bool m_userDismissed;

    private bool m_dismissed;

    public virtual void Initialise(PopupInitData initData)
    {
        m_initData = initData;
        PlayTransitions(Transition.Type.EaseIn);
    }

    public virtual bool IsComplete()
    {
        if (!m_dismissed)
        {
            return false;
        }
        foreach (Transition transition in GetComponentsInChildren<Transition>())
        {
            if (transition.Running)
            {
                return false;
            }
        }
        return true;
    }

    public virtual void Dismiss()
    {
        if (!m_dismissed)
        {
            m_dismissed = true;
            PlayTransitions(Transition.Type.EaseOut);
        }
    }

    /// <summary>For a button that closes the popup with nothing else to do.</summary>
    public void UserDismissedButtonHandler()
    {
        Utils.Play2DSound(m_buttonSound);
        DisableAllButtons();
        m_userDismissed = true;
        Dismiss();
    }

    public void DisableAllButtons()
    {
        foreach (Button button in GetComponentsInChildren<Button>(true))
        {
            button.interactable = false;
        }
    }

    private void PlayTransitions(Transition.Type type)
    {
        foreach (Transition transition in GetComponentsInChildren<Transition>())
        {
            if (transition.Action == type && transition.Automatic)
            {
                transition.Trigger();
            }
        }
    }
}
