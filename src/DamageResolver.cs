/*
 * Turns the two players' pending damage into attack animations and queued AnimDamage, then applies
 * that queued damage to the battle bar when a hit event arrives. StartDamageResolver runs a
 * coroutine that calls ResolvePendingDamage every DamageResolutionTimer seconds until
 * StopDamageResolver, a player reset or destruction stops it. OnApplyDamage then shifts
 * Bar.NormalisedPosition by the hit player's AnimDamage and clears it. Players are indexed as 0
 * and 1 directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageResolver : MonoBehaviour {
    [SerializeField] private float DamageResolutionTimer;
    /// <summary>
    /// True while any player holds AnimDamage that has been resolved but not yet applied to the bar
    /// by a hit event.
    /// </summary>
    public bool DamageActive { get { bool hasPendingDamage = false; for (int i=0; i<Players.Length; i++) { hasPendingDamage |= Players[i].AnimDamage > 0; } return hasPendingDamage; } }
    public PlayerBase[] Players;
    public BeastHandler BeastHandler;
    public BattleBar Bar;
    private bool m_runDamageResolver = false;
    public BeastAnimation[] OverrideAnimations;

    public void StartDamageResolver()
    {
        Logger.Log(LogChannel.DamageResolver, "Starting damage resolver");
        StartCoroutine(Run());
    }
	
	public void StopDamageResolver()
    {
        Logger.Log(LogChannel.DamageResolver, "Stopping damage resolver");
        m_runDamageResolver = false;
        StopAllCoroutines();
    }
	
	void Start ()
    {
        // One override slot per player; Idle means none, and any other value is used once in place
        // of the chosen attack, then reset to Idle.
        OverrideAnimations = new BeastAnimation[2];
        for (int i = 0; i < 2; i++)
        {
            OverrideAnimations[i] = BeastAnimation.Idle;
        }

        MessageSystem.Receive(Message.ApplyDamage, OnApplyDamage);
        MessageSystem.Receive(Message.ResetPlayers, OnPlayerReset);
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ApplyDamage, OnApplyDamage);
        MessageSystem.StopReceiving(Message.ResetPlayers, OnPlayerReset);
        StopAllCoroutines();
    }

    IEnumerator Run()
    {
        m_runDamageResolver = true;
        while (m_runDamageResolver)
        {
            Logger.Log(LogChannel.DamageResolver, "Resolving pending damage");
            ResolvePendingDamage();
			yield return new WaitForSeconds(DamageResolutionTimer);
		}
    }

    /// <summary>
    /// Stopping coroutines ends the resolver loop, and queued AnimDamage is zeroed so a later hit
    /// event moves the bar by nothing; PendingDamage is left as it is.
    /// </summary>
    void OnPlayerReset(object obj)
    {
        StopAllCoroutines();
        for (int i = 0; i < Players.Length; i++)
        {
            Players[i].AnimDamage = 0.0f;
        }
    }

	public void ResolvePendingDamage(int forcePlayerIndex = -1)
    {
        float p1Damage = Players[0].PendingDamage;
        float p2Damage = Players[1].PendingDamage;

        // send damage
        if (p1Damage > 0 || p2Damage > 0)
        {
            Logger.Log(LogChannel.DamageResolver, string.Format("Pending damage to apply: Player 1 {0}, Player 2 {1}", p1Damage, p2Damage));
            SendDamageToClient(p1Damage, p2Damage);

            // The player with more pending damage is the target and the other attacks: with 0.1 on
            // player 0 and 0.05 on player 1, player 1 attacks player 0. A tie makes player 0 the
            // attacker.
            int playerIndex = p1Damage > p2Damage ? 1 : 0;
            int targetIndex = p1Damage > p2Damage ? 0 : 1;

            if (forcePlayerIndex >= 0)
            {
                playerIndex = forcePlayerIndex;
                targetIndex = 1 - playerIndex;
            }

            // The attack animation is sized by all damage the target still has coming, both newly
            // pending and already queued.
            BeastAnimation anim = BeastHandler.GetAttackAnimation(Players[targetIndex].PendingDamage + Players[targetIndex].AnimDamage);

            // if about to lose, override animation
            if ((targetIndex == 0 && (Bar.NormalisedPosition - p1Damage < Bar.LosePoint)) || (targetIndex == 1 && Bar.NormalisedPosition + p2Damage > 1.0f - Bar.LosePoint))
            {
                // Player 0 loses at the low end and player 1 at the high end: with LosePoint 0.1,
                // bar at 0.15 and 0.1 pending on player 0, 0.05 falls below 0.1, so FinalBlow is
                // used.
                Logger.Log(LogChannel.DamageResolver, "Overriding attack animation, player about to lose");
                anim = BeastAnimation.FinalBlow;
            }

            if (OverrideAnimations[playerIndex] != BeastAnimation.Idle)
            {
                Logger.Log(LogChannel.DamageResolver, string.Format("Triggering animation {0} on player {1}", OverrideAnimations[playerIndex], playerIndex));
                BeastHandler.Trigger(playerIndex, OverrideAnimations[playerIndex]);
                OverrideAnimations[playerIndex] = BeastAnimation.Idle;
            }
            else
            {
                Logger.Log(LogChannel.DamageResolver, string.Format("Triggering animation {0} on player {1}", anim, playerIndex));
                BeastHandler.Trigger(playerIndex, anim);
            }

            // The loss check reads PendingDamage, so it has to run before the target's pending
            // value is cleared below.
            Players[targetIndex].AnimDamage += Players[targetIndex].PendingDamage;
            var remainingDamage = Mathf.Abs(Players[targetIndex].MyAbility.GetRemainingDamage());
            CheckForImminentLoss(targetIndex, Players[targetIndex].PendingDamage - remainingDamage);

            // On a tie both players take damage: the target also plays the animation and the
            // attacker's pending damage is queued too.
            if (p1Damage == p2Damage)
            {
                Logger.Log(LogChannel.DamageResolver, string.Format("Starting apply damage coroutine on player {0}, damage {1}", targetIndex, Players[targetIndex].PendingDamage));
                BeastHandler.Trigger(targetIndex, anim);
                Players[playerIndex].AnimDamage += Players[playerIndex].PendingDamage;
                Players[playerIndex].PendingDamage = 0f;
            }

            Players[targetIndex].PendingDamage = 0f;
        }
    }

    void OnApplyDamage(object obj)
    {
        MessagePayload.HitEvent hitEvent = (MessagePayload.HitEvent)obj;
        int playerHit = hitEvent.PlayerIndexToHit;
        BeastAnimation hitAnimation = hitEvent.Animation;

        // AboutToLose is set in CheckForImminentLoss, so a player flagged during resolution shows
        // a KO instead of the event's animation.
        if (Players[playerHit].AboutToLose)
        {
            Logger.Log(LogChannel.DamageResolver, "Overriding hit animation to KO");
            hitAnimation = BeastAnimation.KO;
        }

        Logger.Log(LogChannel.DamageResolver, string.Format("Hit event happened, applying damage of {0} to player {1}", Players[playerHit].AnimDamage, playerHit));
        BeastHandler.Trigger(playerHit, hitAnimation);
        if (Players[playerHit].OnAnimDamageApplied != null)
        {
            Players[playerHit].OnAnimDamageApplied();
        }

        // Damage to player 0 lowers the bar and damage to player 1 raises it: bar 0.5 with 0.2
        // queued on player 1 becomes 0.7.
        if (playerHit == 0)
        {
            Bar.NormalisedPosition -= Players[playerHit].AnimDamage;
        }
        else
        {
            Bar.NormalisedPosition += Players[playerHit].AnimDamage;
        }

        Players[playerHit].AnimDamage = 0;

        MessageSystem.Send(Message.CancelSlowDown);
        // The completion message carries the other player's index, the one who attacked.
        MessageSystem.Send(Message.HeroAttackComplete, 1 - playerHit);
    }

    /// <summary>
    /// Compares the bar after the ability-modulated damage with the loss zone, counting the edge
    /// itself. When the zone is reached it sends TriggerSlowDown and flags the player. Indices
    /// other than 0 and 1 do nothing.
    /// </summary>
    public void CheckForImminentLoss(int playerIndex, float pendingDamage)
    {
        if (playerIndex == 0)
        {
            // The flag is set only here; the players' reset clears it.
            if ((Bar.NormalisedPosition - Players[0].MyAbility.ModulatePendingDamage(pendingDamage)) <= Bar.LosePoint)
            {
                MessageSystem.Send(Message.TriggerSlowDown);
                Players[playerIndex].AboutToLose = true;
            }
        }
        else if (playerIndex == 1)
        {
            if ((Bar.NormalisedPosition + Players[1].MyAbility.ModulatePendingDamage(pendingDamage)) >= (1.0f - Bar.LosePoint))
            {
                MessageSystem.Send(Message.TriggerSlowDown);
                Players[playerIndex].AboutToLose = true;
            }
        }
    }

    /// <summary>
    /// Only the server sends; player 0's pending damage goes in the client field and player 1's in
    /// the server field.
    /// </summary>
    private void SendDamageToClient(float p1Damage, float p2Damage)
    {
        if (OnlineSystem.IsServer)
        {
            CustomMessages.Damage msg = new CustomMessages.Damage();
            msg.m_clientPendingDamage = p1Damage;
            msg.m_serverPendingDamage = p2Damage;

            NetMessageHandler.SendMessage(CustomMessages.k_pendingDamageUpdate, msg);
        }
    }
}
