/*
 * Popup for a tempo at beat BeatIdx that reports through callbacks set by its owner; each button
 * invokes its callback without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class TempoInputBox : MonoBehaviour
{
    public TMP_InputField   BPM;
    public int              BeatIdx;

    public Action<int, float>   OnAccept;
    public Action<int>          OnDelete;
    public Action               OnCancel;

    public void OnAcceptPressed()
    {
        float bpm;
        // Text that is not a number takes the cancel path, so OnAccept only ever receives a parsed
        // value.
        if( float.TryParse( BPM.text, out bpm ) )
        {
            OnAccept( BeatIdx, bpm );
        }
        else
        {
            OnCancel();
        }
    }

    public void OnDeletePressed()
    {
        OnDelete( BeatIdx );
    }

    public void OnCancelPressed()
    {
        OnCancel();
    }
}
