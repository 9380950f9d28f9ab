/*
 * A gold popup variant for a completion bonus. The coins are passed as normal coins with a zero
 * bonus, and only the popup type differs.
 */
using UnityEngine;
using TMPro;

public class CompletionBonusPopupInitData : GoldPopupInitData
{

	public CompletionBonusPopupInitData(PlayerBase player, int coinsAwarded) :
		base(player, coinsAwarded, 0)
	{
		Type = PopupType.CompletionBonus;
	}
}

public class CompletionBonusPopup : GoldPopup
{
}
