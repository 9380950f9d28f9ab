/*
 * Popup that edits one float, held in the CountdownSpeed field, and returns it through OnAccept or
 * OnCancel set by its owner.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class TrackParamsInputBox : MonoBehaviour
{
    public TMP_InputField   CountdownSpeed;
    public Action<float>    OnAccept;
    public Action           OnCancel;

    public void SetInitialValue(float time)
    {
        // ToString and TryParse both use the current culture, so the value shown here parses back
        // unchanged.
        CountdownSpeed.text = time.ToString();
    }

    public void OnAcceptPressed()
    {
        float trackParam;

        // Unparsable text cancels rather than accepting.
        if( float.TryParse(CountdownSpeed.text, out trackParam))
        {
            OnAccept(trackParam);
        }
        else
        {
            OnCancel();
        }
    }

    public void OnCancelPressed()
    {
        OnCancel();
    }
}
