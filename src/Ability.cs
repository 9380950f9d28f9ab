/*
 * Base for a player's meter-driven ability. Start runs Initialise, which needs Meter, Players,
 * PlayerIndex, BattleBar and GameplayUI to be assigned already, and then subscribes to game
 * messages that OnDestroy unsubscribes in reverse order. Activate copies the meter's lit lights
 * into m_numAbilityNotesToSpawn, m_hitQualityValues and m_hitQualities, and subclasses use these
 * up as the player's hits arrive through the abstract OnPlayerHitNote. Effects come from
 * ObjectPool, are tracked in m_instantiatedEffect and m_instantiatedHitZoneEffect, and fade back
 * into the pool through RemoveEffectCoroutine. Damage is delivered by moving
 * BattleBar.NormalisedPosition after a delay set per effect level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Ability : MonoBehaviour
{
    [HideInInspector]
    public AbilityMeter Meter;
    [SerializeField]
    protected AbilityVFXContainer VFXContainer;
    [SerializeField]
    protected GameObject[] m_hitZoneEffects;
    [SerializeField]
    protected AudioClip[] m_hitZoneSFX;
    public GameObject NotePrefab;
    [SerializeField]
    protected float m_particleDestroyWait;
    public Track Track;

    /// <summary>
    /// Picks this ability's entry in Players, in the GameplayUI text arrays and in BeastHandler
    /// calls, so it has to be set before Start.
    /// </summary>
    [HideInInspector]
    public int PlayerIndex;
    [HideInInspector]
    public PlayerBase[] Players;
    [HideInInspector]
    public DamageResolver DamageResolver;
    [HideInInspector]
    public BeastHandler BeastHandler;
    [HideInInspector]
    public BattleBar BattleBar;
    [HideInInspector]
    public float DamageMultiplier;
    [HideInInspector]
    public float OpponentDamageMultiplier;
    [HideInInspector]
    public GameplayUI GameplayUI;
    [SerializeField]
    protected float m_slowdownLookAheadTime;

    /// <summary>
    /// True only between a successful Activate(true) and the next deactivation; subclasses check it
    /// before handling hits.
    /// </summary>
    protected bool m_active;

    private float m_modifier;

    /// <summary>
    /// Scales every hit threshold through GetThreshold; Initialise sets it to 1, which leaves the
    /// GameConfig thresholds unchanged.
    /// </summary>
    public float TimingWindowModifier
    {
        get
        {
            return m_modifier;
        }
        set
        {
            m_modifier = value;
        }
    }

    protected GameObject m_instantiatedEffect;
    protected GameObject m_instantiatedHitZoneEffect;

    /// <summary>
    /// How many upcoming notes GetAbilityNote will replace with NotePrefab; it is set from the lit
    /// light count on activation and zeroed on deactivation or reset.
    /// </summary>
    protected int m_numAbilityNotesToSpawn;
    /// <summary>
    /// Per-light values and qualities copied from the meter at activation, so the charge of this
    /// use stays fixed; subclasses index them by m_playerTapCount.
    /// </summary>
    protected float[] m_hitQualityValues;
    protected GameData.HitQuality[] m_hitQualities;
    protected int m_playerTapCount;
    /// <summary>
    /// Keeps the "Ability" beast trigger to one firing per activation.
    /// </summary>
    protected bool m_abilityAnimationTriggered;

    [SerializeField]
    protected AudioClip m_initiateSFX;
    [SerializeField]
    protected AudioClip m_endSFX;

    /// <summary>
    /// Indexed [tap quality, hit quality] by the enums' int values. Row 0 and column 0 give -1;
    /// every other cell is the sum of both indices minus 2, so tap 2 with hit 3 gives 3.
    /// </summary>
    private int[,] m_hitQualityMatrix = new int[4, 4]
    {
        { -1, -1, -1, -1 },
        { -1, 0, 1, 2 },
        { -1, 1, 2, 3 },
        { -1, 2, 3, 4 }
    };

    #region Initialization
    private void Start()
    {
        Initialise();

        MessageSystem.Receive(Message.PlayerHitNoteVFX, OnPlayerHitNote);
        MessageSystem.Receive(Message.ResetPlayers, OnPlayerReset);
        MessageSystem.Receive(Message.PlayerWon, OnPlayerWon);
        // Both win messages share one handler, so a KO and a normal win clean up the same way.
        MessageSystem.Receive(Message.PlayerWonByKO, OnPlayerWon);
        MessageSystem.Receive(Message.TriggerSlowDown, OnSlowdownTriggered);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.TriggerSlowDown, OnSlowdownTriggered);
        MessageSystem.StopReceiving(Message.PlayerWonByKO, OnPlayerWon);
        MessageSystem.StopReceiving(Message.PlayerWon, OnPlayerWon);
        MessageSystem.StopReceiving(Message.ResetPlayers, OnPlayerReset);
        MessageSystem.StopReceiving(Message.PlayerHitNoteVFX, OnPlayerHitNote);

        Shutdown();
    }

    /// <summary>
    /// Unlike OnPlayerWon, a reset leaves the ability texts and any spawned effects in place.
    /// </summary>
    protected virtual void OnPlayerReset(object obj)
    {
        Activate(false);

        m_playerTapCount = 0;
        m_numAbilityNotesToSpawn = 0;
    }

    /// <summary>
    /// Ends the ability and clears its UI texts and both tracked effects; the effects fade out
    /// through RemoveEffectCoroutine instead of vanishing at once.
    /// </summary>
    protected virtual void OnPlayerWon(object obj)
    {
        Activate(false);

        SetAbilityText(string.Empty);
        SetSecondaryAbilityText(string.Empty);
        RemoveCharacterEffect();
        RemoveHitZoneEffect();
    }

    protected virtual void Initialise()
    {
        m_active = false;
        DamageMultiplier = 1.0f;
        OpponentDamageMultiplier = 1.0f;
        TimingWindowModifier = 1.0f;
        m_numAbilityNotesToSpawn = 0;
        Meter.Reset();

        // These events are the only route into the damage and battle bar hooks below; the virtual
        // handlers are empty here, so only subclasses that override them react.
        Players[PlayerIndex].OnPendingDamageChanged += OnPendingDamageChanged;
        Players[PlayerIndex].OnAnimDamageChanged += OnAnimDamageChanged;
        Players[PlayerIndex].OnAnimDamageApplied += OnAnimDamageApplied;
        BattleBar.OnPositionChanged += OnBattleBarPositionChanged;

        SetAbilityText(string.Empty);
        SetSecondaryAbilityText(string.Empty);

        // Loads the effect prefabs into ObjectPool before the first activation asks for them.
        PrecacheEffects();
    }

    protected virtual void Shutdown()
    {

    }
    #endregion Initialization

    #region Status Changes
    /// <summary>
    /// A request to activate with no lit lights falls into the deactivate branch, so Activate(true)
    /// on an empty meter ends any running use. The start and end sounds play only on a real change
    /// of state, and a repeated Activate(true) takes a fresh copy of the meter without replaying
    /// the start sound.
    /// </summary>
    public virtual void Activate(bool active)
    {
        if (active && Meter.NumLitLights() > 0)
        {
            if (!m_active)
            {
                Utils.Play2DSound(m_initiateSFX);
            }

            m_numAbilityNotesToSpawn = Meter.NumLitLights();
            m_hitQualityValues = Meter.GetLitLightValues();
            m_hitQualities = Meter.GetLitLightHitQualities();
            m_abilityAnimationTriggered = false;
            m_active = true;
        }
        else
        {
            if (m_active)
            {
                Utils.Play2DSound(m_endSFX);
            }
            m_numAbilityNotesToSpawn = 0;
            m_playerTapCount = 0;
            m_active = false;
        }

        Logger.Log(LogChannel.Abilities, string.Format("Ability {0} requested {1}, actual {2}", gameObject.name, (!active) ? "deactive" : "active", (!m_active) ? "deactivated" : "activated"));
    }

    /// <summary>
    /// Called for every PlayerHitNoteVFX message, so implementations compare the payload's
    /// PlayerIndex with their own.
    /// </summary>
    protected abstract void OnPlayerHitNote(object obj);

    protected virtual void OnPendingDamageChanged(float delta)
    {

    }

    protected virtual void OnAnimDamageChanged(float delta)
    {

    }

    protected virtual void OnAnimDamageApplied()
    {

    }

    protected virtual void OnBattleBarPositionChanged(float delta)
    {

    }

    protected virtual void OnSlowdownTriggered(object obj)
    {

    }
    #endregion Status

    #region Modifications
    /// <summary>
    /// Hook for abilities that absorb damage before it lands; the base returns the amount
    /// unchanged.
    /// </summary>
    public virtual float ModulatePendingDamage(float pendingDamage)
    {
        return pendingDamage;
    }

    /// <summary>
    /// Reads m_hitQualityMatrix; a result of -1 means one of the two quality indices is 0.
    /// </summary>
    protected virtual int GetEffectIndex(GameData.HitQuality tapQuality, GameData.HitQuality hitQuality)
    {
        return m_hitQualityMatrix[(int)tapQuality, (int)hitQuality];
    }

    /// <summary>
    /// Spawns the effect for effectLevel on the beast of playerIndexEffect, may queue damage
    /// against playerIndexDamage, and plays that level's sound. HitAnimations and TimeToImpact use
    /// the same index as Effects, so when damage is positive they must be at least as long as
    /// Effects.
    /// </summary>
    protected virtual void TriggerCharacterEffect(int playerIndexEffect, int playerIndexDamage, int effectLevel, float damage)
    {
        if (effectLevel < VFXContainer.Effects.Length)
        {
            GameObject vfx = VFXContainer.Effects[effectLevel];

            // Only the latest instance is kept in m_instantiatedEffect for RemoveCharacterEffect
            // to fade out.
            m_instantiatedEffect = ObjectPool.Create(vfx);
            ParticleSystem[] particleSystems = m_instantiatedEffect.GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < particleSystems.Length; i++)
            {
                // Emission is switched back on because RemoveEffectCoroutine turns it off before
                // returning an object to the pool, so a reused instance would otherwise emit
                // nothing.
                var emission = particleSystems[i].emission;
                emission.enabled = true;
            }

            // The colour comes from this ability's own champion, even when the effect plays on the
            // other player's beast.
            ApplyColour(m_instantiatedEffect);

            Transform heroRoot = BeastHandler.GetBeastTransform(playerIndexEffect);
            if (heroRoot != null)
            {
                m_instantiatedEffect.transform.position = heroRoot.position;
                m_instantiatedEffect.transform.rotation = heroRoot.rotation;
            }
            else
            {
                Logger.LogWarning("Couldn't find the hero root transform to apply a visual effect");
            }

            if (damage > 0.0f)
            {
                BeastAnimation hitAnim = VFXContainer.HitAnimations[effectLevel];
                float timeToHit = VFXContainer.TimeToImpact[effectLevel];

                // The damage is scaled by the config-wide multiplier; this object's
                // DamageMultiplier field does not enter here.
                StartCoroutine(ApplyDamage(playerIndexDamage, damage * GameConfig.Instance.DamageMultiplier, timeToHit, hitAnim));
            }

            if (VFXContainer.SFX != null && effectLevel < VFXContainer.SFX.Length)
            {
                Utils.Play2DSound(VFXContainer.SFX[effectLevel]);
            }
        }
        else
        {
            Logger.LogWarning(string.Format("Tried to get an effect with index {0}, but I only have {1}", effectLevel, VFXContainer.Effects.Length));
        }
    }

    /// <summary>
    /// Takes a pooled hit-zone effect, parents it under this ability, and then sets its world
    /// position to the chosen player's position with no rotation. The position set after SetParent
    /// decides where the effect appears.
    /// </summary>
    protected virtual void TriggerHitZoneEffect(int playerIndexEffect, int effectIndex)
    {
        if (effectIndex < m_hitZoneEffects.Length)
        {
            m_instantiatedHitZoneEffect = ObjectPool.Create(m_hitZoneEffects[effectIndex]);

            ParticleSystem[] particleSystems = m_instantiatedHitZoneEffect.GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var emission = particleSystems[i].emission;
                emission.enabled = true;
            }

            m_instantiatedHitZoneEffect.transform.SetParent(this.transform, false);
            m_instantiatedHitZoneEffect.transform.position = Players[playerIndexEffect].transform.position;
            m_instantiatedHitZoneEffect.transform.rotation = Quaternion.identity;

            if (m_hitZoneSFX != null && effectIndex < m_hitZoneSFX.Length)
            {
                Utils.Play2DSound(m_hitZoneSFX[effectIndex]);
            }
        }
        else
        {
            Logger.LogWarning("Invalid hitzone effect index");
        }
    }

    /// <summary>
    /// Fires the "Ability" beast trigger at most once, until Activate(true) clears the flag again.
    /// </summary>
    protected void TriggerAbilityAnimation()
    {
        if (!m_abilityAnimationTriggered)
        {
            BeastHandler.Trigger(PlayerIndex, "Ability");
            m_abilityAnimationTriggered = true;
        }
    }

    /// <summary>
    /// Waits timeToHit seconds, then pushes the battle bar toward the damaged player's side. Damage
    /// to player 0 lowers NormalisedPosition and damage to the other player raises it, so 0.5 with
    /// 0.1 damage to player 0 becomes 0.4. The hit animation plays once the bar has moved.
    /// </summary>
    protected virtual IEnumerator ApplyDamage(int playerIndex, float damage, float timeToHit, BeastAnimation hitAnim)
    {
        yield return new WaitForSeconds(timeToHit);
        if (playerIndex == 0)
        {
            BattleBar.NormalisedPosition -= damage;
        }
        else
        {
            BattleBar.NormalisedPosition += damage;
        }
        BeastHandler.Trigger(playerIndex, hitAnim);
    }

    /// <summary>
    /// Tints every AbilityVFX under gObj, inactive ones included, with the champion's colour. A
    /// missing item or an item that is not a champion only logs a warning and leaves the effect
    /// uncoloured.
    /// </summary>
    protected virtual void ApplyColour(GameObject gObj)
    {
        UnlockableItem item = ContentManager.Instance.GetItem(GameData.Instance.Champions[PlayerIndex]);
        if (item != null)
        {
            ChampionContent content = item as ChampionContent;
            if (content != null)
            {
                AbilityVFX[] vfxComponents = gObj.GetComponentsInChildren<AbilityVFX>(true);
                for (int i = 0; i < vfxComponents.Length; i++)
                {
                    vfxComponents[i].SetColour(content.AbilityVFXColour);
                }
            }
            else
            {
                Logger.LogWarning("Content is not a hero - something went severely wrong there");
            }
        }
        else
        {
            Logger.LogWarning("Failed to find the hero in the content manager");
        }
    }

    protected virtual void RemoveCharacterEffect()
    {
        // The field is cleared at once, so a new effect can be tracked while the old one is still
        // fading.
        if (m_instantiatedEffect != null)
        {
            StartCoroutine(RemoveEffectCoroutine(m_instantiatedEffect));
            m_instantiatedEffect = null;
        }
    }

    protected virtual void RemoveHitZoneEffect()
    {
        if (m_instantiatedHitZoneEffect != null)
        {
            StartCoroutine(RemoveEffectCoroutine(m_instantiatedHitZoneEffect));
            m_instantiatedHitZoneEffect = null;
        }
    }

    /// <summary>
    /// Stops new particles, waits m_particleDestroyWait so the existing ones can finish, then gives
    /// the object back to ObjectPool. An object with no particle systems is returned straight away.
    /// </summary>
    private IEnumerator RemoveEffectCoroutine(GameObject gObj)
    {
        ParticleSystem[] particleSystems = gObj.GetComponentsInChildren<ParticleSystem>(true);
        if (particleSystems.Length > 0)
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var emission = particleSystems[i].emission;
                emission.enabled = false;
            }
            yield return new WaitForSeconds(m_particleDestroyWait);
        }
        ObjectPool.Remove(gObj);
    }
    #endregion Modifications

    #region Queries
    /// <summary>
    /// Swaps NotePrefab in for the next m_numAbilityNotesToSpawn requests and passes the rest
    /// through. With 3 lit lights at activation, the first three calls return NotePrefab and the
    /// fourth returns prefab.
    /// </summary>
    public virtual GameObject GetAbilityNote(GameObject prefab)
    {
        if (m_numAbilityNotesToSpawn > 0)
        {
            m_numAbilityNotesToSpawn--;
            return NotePrefab;
        }

        return prefab;
    }

    public virtual void HandleNotes(List<NoteBase> notes, float trackTime)
    {

    }

    /// <summary>
    /// A modifier of 1.5 turns a 0.1 config window into 0.15.
    /// </summary>
    public virtual float GetThreshold(GameData.HitQuality quality)
    {
        return GameConfig.Instance.GetThreshold(quality) * TimingWindowModifier;
    }

    /// <summary>
    /// Tests quality values 0 to 3 in order and keeps the last one whose threshold covers |delta|;
    /// if none does, the result is Miss. With thresholds 0.2, 0.15, 0.1 and 0.05 for indices 0 to
    /// 3, a delta of -0.12 matches indices 0 and 1 and returns index 1.
    /// </summary>
    public GameData.HitQuality GetHitQuality(float delta)
    {
        GameData.HitQuality ret = GameData.HitQuality.Miss;
        for (int i = 0; i < 4; i++)
        {
            if (Mathf.Abs(delta) <= GetThreshold((GameData.HitQuality)i))
            {
                ret = (GameData.HitQuality)i;
            }
        }
        return ret;
    }

    protected void SetAbilityText(string text)
    {
        GameplayUI.AbilityText[PlayerIndex].Text = text;
    }

    protected void SetSecondaryAbilityText(string text)
    {
        GameplayUI.AbilityTextSecondary[PlayerIndex].Text = text;
    }

    public virtual float GetRemainingDamage()
    {
        return 0.0f;
    }

    /// <summary>
    /// Counts the note spawns expected between time and time + timeLeft. Each flick counts once,
    /// and each hold counts its length divided by HoldNoteGenerationRate, rounded up, so a 1.1 s
    /// hold at a 0.25 s rate adds 5; other note types add nothing.
    /// </summary>
    protected virtual int GetRemainingNotes(float time, float timeLeft)
    {
        List<Note> notes = Track.GetNotesInRange(time, time + timeLeft);

        int numNoteSpawns = 0;
        for (int i = 0; i < notes.Count; i++)
        {
            Note note = notes[i];
            if (note.NoteType == Note.Type.FlickVert || note.NoteType == Note.Type.FlickHoriz)
            {
                numNoteSpawns++;
            }
            else if (note.NoteType == Note.Type.Hold)
            {
                float diff = note.EndTime - note.StartTime;
                numNoteSpawns += Mathf.CeilToInt(diff / GameConfig.Instance.HoldNoteGenerationRate);
            }
        }

        return numNoteSpawns;
    }
    #endregion Queries
    #region VFX
    /// <summary>
    /// Null slots are skipped, and a missing VFXContainer or hit-zone array skips that whole group.
    /// </summary>
    public virtual void PrecacheEffects()
    {
        if (VFXContainer != null)
        {
            for (int i = 0; i < VFXContainer.Effects.Length; i++)
            {
                if (VFXContainer.Effects[i] != null)
                    ObjectPool.Preload(VFXContainer.Effects[i]);
            }
        }

        if (m_hitZoneEffects != null)
        {
            for (int i = 0; i < m_hitZoneEffects.Length; i++)
            {
                if (m_hitZoneEffects[i] != null)
                    ObjectPool.Preload(m_hitZoneEffects[i]);
            }
        }
    }
    #endregion
}
