/*
 * A tap note subtype that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapNoteAbilityActive : TapNote
{

}
