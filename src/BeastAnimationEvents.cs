using System;
using UnityEngine;

/// <summary>
/// Receives the animation events of a beast's clips. An attack's event at the frame it lands sends
/// Message.ApplyDamage for the other player, with the hit reaction the clip names.
/// </summary>
public class BeastAnimationEvents : MonoBehaviour
{
    public int PlayerIndex;

    public void AttackLanded(string hitReaction)
    {
        BeastAnimation reaction = (BeastAnimation)Enum.Parse(typeof(BeastAnimation), hitReaction);
        MessageSystem.Send(Message.ApplyDamage, new MessagePayload.HitEvent(1 - PlayerIndex, reaction));
    }
}
