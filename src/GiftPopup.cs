/*
 * A popup type with no behaviour beyond the base Popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GiftPopup : Popup
{

}
