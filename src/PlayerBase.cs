/*
 * Runs one player's side of a rhythm match. Each frame Update reads the track's time, spawns notes
 * that come within the lane's time span (or tap buttons between mode-switch markers), moves them,
 * lets the AI play them when neither touch nor the network controls this player, and judges
 * overdue notes as misses. Touch gestures go through GestureHandler to PressNote, DragFinger/Flick
 * and ReleaseFinger, which record the input and end in Judge. Judge removes the note and hands it
 * to NoteHit, which scores, builds the combo and meter and, through OnNoteHit, adds pending damage
 * to the opponent. m_fingerNotes ties each finger to the note it holds, and a ResetPlayers message
 * clears all of this state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player in a match: the lane of notes of the dance phase, judged by timing, the tap buttons of the
/// power-up phase (TapController), and what hits build: damage pending on the opponent, score, combo,
/// beats and the ability meter. Who plays is the subclass's choice: the touch screen, the AI (plans each
/// note with an AIIntention, or replays a recorded run) or the other device.
/// </summary>
public class PlayerBase : MonoBehaviour
{
    /// <summary>
    /// Compared in OnNoteHit with the index of the hitting player to choose who takes the damage.
    /// </summary>
    public int m_playerIndex;
    public TapController TapController;
    public Ability MyAbility;
    public AbilityMeter Meter;
    public ComboBar ComboBar;
    public ComboIndicator ComboIndicator;
    public BeatSpawner BeatSpawner;
    /// <summary>
    /// Receives the pending damage of this player's own hits.
    /// </summary>
    public PlayerBase Opponent;
    /// <summary>The champion's modifier on the damage this player deals.</summary>
    public float DamageModifier = 1f;
    /// <summary>A recorded run that the AI replays instead of planning its own.</summary>
    public PlayerTrackRecord Replay;

    /// <summary>
    /// Parent of every spawned lane note; m_touchArea below bounds where a touch-down may press
    /// one.
    /// </summary>
    [SerializeField] private RectTransform m_noteArea;
    [SerializeField] private RectTransform m_touchArea;
    /// <summary>
    /// Seconds ahead of its start that a note spawns, also handed to each note to place it: with 2,
    /// a note at 10s appears when the track reaches 8s.
    /// </summary>
    [SerializeField] private float m_noteAreaTimeSpan = 2f;
    /// <summary>Indexed by Note.Type (the mode switch has no note).</summary>
    [SerializeField] private GameObject[] m_notePrefabs;
    /// <summary>Indexed by HitQuality.</summary>
    [SerializeField] private float[] m_damagePerHit;
    /// <summary>
    /// Indexed by HitQuality; the Perfect entry also sets the best possible score that NumStars
    /// measures against.
    /// </summary>
    [SerializeField] private int[] m_pointsPerHit;
    /// <summary>
    /// Indexed by HitQuality; paid out only when a touch player collects a coin.
    /// </summary>
    [SerializeField] private int[] m_goldPerCoin;
    /// <summary>How far a finger travels for a flick.</summary>
    [SerializeField] private float m_flickDistance = 80f;
    /// <summary>
    /// The combo bar's value is combo divided by this, not capped here: combo 5 of 20 gives 0.25,
    /// combo 30 gives 1.5.
    /// </summary>
    [SerializeField] private int m_hitsForFullCombo = 20;
    /// <summary>The share of the best possible score that earns each star.</summary>
    [SerializeField] private float[] m_starScores;
    /// <summary>How long after its window a note played on the other device may still be reported.</summary>
    [SerializeField] private float m_networkDelayAllowance = 1f;

    /// <summary>
    /// Both are set by Setup; a null record means inputs are not recorded, a null track keeps
    /// Update and GestureHandler idle.
    /// </summary>
    protected Track m_track;
    protected PlayerTrackRecord m_trackRecord;

    /// <summary>
    /// Both events carry the change, not the new total.
    /// </summary>
    public event Action<float> OnPendingDamageChanged;
    public event Action<float> OnAnimDamageChanged;
    public Action OnAnimDamageApplied;

    public bool AboutToLose;

    private float m_pendingDamage;
    private float m_animDamage;
    /// <summary>
    /// Live lane notes in spawn order, so a search from the front finds the earliest note.
    /// </summary>
    private readonly List<NoteBase> m_notes = new List<NoteBase>();
    /// <summary>
    /// Finger id to the hold or flick note it pressed; the AI uses negative ids built from the note
    /// index.
    /// </summary>
    private readonly Dictionary<int, NoteBase> m_fingerNotes = new Dictionary<int, NoteBase>();
    /// <summary>
    /// Index into m_track.Notes of the next note to spawn; the notes must be in StartTime order,
    /// since spawning stops at the first one beyond the span.
    /// </summary>
    private int m_nextNote;
    /// <summary>
    /// Toggled by each mode-switch note; while set, notes go to the tap buttons instead of the
    /// lane.
    /// </summary>
    private bool m_powerUpPhase;
    private int m_combo;
    /// <summary>
    /// Counts every note passed to NoteHit, misses and tap buttons included, but not gold coins.
    /// </summary>
    private int m_notesJudged;
    /// <summary>
    /// While set, hits do not light the meter and the ability cannot be triggered again.
    /// </summary>
    private bool m_abilityInUse;

    public int TotalScore { get; private set; }

    public int NumStars
    {
        get
        {
            // Example: 10 notes judged at 100 points for Perfect give a best of 1000; with star
            // shares 0.5, 0.7, 0.9 a score of 750 passes 500 and 700 and stops at 900, so 2 stars.
            // The shares are checked in order and must rise; with no notes judged it returns 0.
            int bestScore = m_notesJudged * m_pointsPerHit[(int)GameData.HitQuality.Perfect];
            int stars = 0;
            while (bestScore > 0 && stars < m_starScores.Length && TotalScore >= m_starScores[stars] * bestScore)
            {
                stars++;
            }
            return stars;
        }
    }

    /// <summary>Damage waiting to be dealt to this player.</summary>
    public float PendingDamage
    {
        get { return m_pendingDamage; }
        set
        {
            // Listeners get the difference, so resetting 12 damage to 0 reports -12.
            float delta = value - m_pendingDamage;
            m_pendingDamage = value;
            if (OnPendingDamageChanged != null)
            {
                OnPendingDamageChanged(delta);
            }
        }
    }

    /// <summary>Damage that this player's beast takes when the attack on it lands.</summary>
    public float AnimDamage
    {
        get { return m_animDamage; }
        set
        {
            float delta = value - m_animDamage;
            m_animDamage = value;
            if (OnAnimDamageChanged != null)
            {
                OnAnimDamageChanged(delta);
            }
        }
    }

    public Track Track
    {
        get { return m_track; }
    }

    public bool IsAIControlled
    {
        // With neither the network nor gestures driving the tap controller, the AI plays.
        get { return !TapController.NetworkControlled && !TapController.GestureControlled; }
    }

    /// <summary>Called by the Gameplay state before the player starts.</summary>
    public void Setup(int playerIndex, Track track, PlayerTrackRecord trackRecord)
    {
        // Must run before the track plays, since Update and GestureHandler do nothing while
        // m_track is null.
        m_playerIndex = playerIndex;
        m_track = track;
        m_trackRecord = trackRecord;
    }

    public virtual void Start()
    {
        // Links the tap controller back to this player; the subscription below is undone in
        // OnDestroy.
        TapController.Player = this;
        MessageSystem.Receive(Message.ResetPlayers, OnResetPlayers);
    }

    public virtual void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ResetPlayers, OnResetPlayers);
    }

    private void OnResetPlayers(object data)
    {
        // Iterates a copy because RemoveNote shrinks m_notes.
        foreach (NoteBase note in m_notes.ToArray())
        {
            RemoveNote(note);
        }
        m_fingerNotes.Clear();
        TapController.Clear();
        m_nextNote = 0;
        m_powerUpPhase = false;
        m_combo = 0;
        m_notesJudged = 0;
        TotalScore = 0;
        // Assigning through the properties fires the change events with negative deltas.
        PendingDamage = 0f;
        AnimDamage = 0f;
        AboutToLose = false;
        m_abilityInUse = false;
        Meter.Reset();
    }

    /// <summary>The ability's button: the ability starts on the lit lights.</summary>
    public void TriggerAbility()
    {
        // Needs at least one lit light and no ability already running; Update clears
        // m_abilityInUse once the meter has no lit or charged lights.
        if (!m_abilityInUse && Meter.NumLitLights() > 0)
        {
            m_abilityInUse = true;
            MyAbility.Activate(true);
            NetworkSendAbilityStart();
        }
    }

    #region The lane
    private void Update()
    {
        if (m_track == null || !m_track.IsPlaying)
        {
            return;
        }
        float time = m_track.GetTime();
        SpawnNotes(time);
        // A note is overdue once the time passes its start by the Miss window.
        float missWindow = GetThreshold(GameData.HitQuality.Miss);
        if (TapController.NetworkControlled)
        {
            // Inputs from the other device arrive late, so its notes get extra time: a 0.2s window
            // plus 1s allowance misses a note only 1.2s after its start.
            missWindow += m_networkDelayAllowance;
        }
        // A copy, because judging removes notes from m_notes.
        foreach (NoteBase note in m_notes.ToArray())
        {
            note.UpdateNotePosition(m_noteAreaTimeSpan, time);
            if (IsAIControlled)
            {
                PlayAsAI(note, time);
                // The AI may have judged the note just now, and a removed note must not be judged
                // again.
                if (!m_notes.Contains(note))
                {
                    continue;
                }
            }
            // Unpressed and overdue is a miss; a held hold note is tracked until its end; a held
            // flick still unfinished when overdue misses.
            bool late = time > note.NoteData.StartTime + missWindow;
            if (!note.Hit && late)
            {
                Judge(note, GameData.HitQuality.Miss);
            }
            else if (note.Held && IsHold(note))
            {
                UpdateHold(note, time);
            }
            else if (note.Held && late)
            {
                // A flick started and never finished.
                Judge(note, GameData.HitQuality.Miss);
            }
        }
        MyAbility.HandleNotes(m_notes, time);
        if (m_abilityInUse && Meter.NumLitLights() == 0 && Meter.NumChargedLights() == 0)
        {
            m_abilityInUse = false;
        }
        // The AI triggers its ability only when every light of the meter is lit.
        if (IsAIControlled && Meter.NumLitLights() == Meter.TotalNumLights)
        {
            TriggerAbility();
        }
    }

    private void SpawnNotes(float time)
    {
        List<Note> notes = m_track.Notes;
        // Spawns every note whose start lies within the time span ahead of now.
        while (m_nextNote < notes.Count && notes[m_nextNote].StartTime <= time + m_noteAreaTimeSpan)
        {
            Note data = notes[m_nextNote++];
            if (data.NoteType == Note.Type.ModeSwitch)
            {
                // A mode switch spawns nothing; it only flips between lane notes and tap buttons.
                m_powerUpPhase = !m_powerUpPhase;
            }
            else if (m_powerUpPhase)
            {
                TapController.Spawn(data);
            }
            else
            {
                SpawnNote(data);
            }
        }
    }

    private void SpawnNote(Note data)
    {
        // The prefab is chosen by note type, and the ability may swap the one for a tap note.
        GameObject prefab = m_notePrefabs[(int)data.NoteType];
        if (data.NoteType == Note.Type.Tap)
        {
            prefab = MyAbility.GetAbilityNote(prefab);
        }
        // Instances come from the pool, so one may carry state from an earlier note until set
        // below.
        GameObject instance = ObjectPool.Create(prefab);
        instance.transform.SetParent(m_noteArea, false);
        NoteBase note = instance.GetComponent<NoteBase>();
        note.NoteData = data;
        note.NoteArea = m_noteArea;
        note.Owner = this;
        note.SetDoubleMode(data.DoubleNote);
        m_notes.Add(note);
        if (IsAIControlled)
        {
            // The AI plans how to play each note as it spawns.
            Plan(instance, data.NoteIndex, data.StartTime, data.EndTime);
        }
    }

    private void RemoveNote(NoteBase note)
    {
        m_notes.Remove(note);
        // Plan adds a new AIIntention for each spawn, so the old one is destroyed before the
        // instance returns to the pool.
        AIIntention intention = note.GetComponent<AIIntention>();
        if (intention != null)
        {
            Destroy(intention);
        }
        ObjectPool.Remove(note.gameObject);
    }

    private static bool IsHold(NoteBase note)
    {
        return note.NoteData.NoteType == Note.Type.Hold || note.NoteData.NoteType == Note.Type.Wobble;
    }

    private static bool IsFlick(Note note)
    {
        return note.NoteType == Note.Type.FlickHoriz || note.NoteType == Note.Type.FlickVert;
    }

    public void GestureHandler(InputHandler.Gesture gesture)
    {
        if (m_track == null || !m_track.IsPlaying)
        {
            return;
        }
        float time = m_track.GetTime();
        switch (gesture.m_gestureType)
        {
            case InputHandler.GestureType.TouchDown:
                // A touch-down outside the touch area is ignored; drags and releases are followed
                // by finger id wherever they are.
                if (RectTransformUtility.RectangleContainsScreenPoint(m_touchArea, gesture.m_position, Camera.main))
                {
                    NoteBase note = FindNoteToPress(time);
                    if (note == null)
                    {
                        if (m_trackRecord != null)
                        {
                            // A tap with no note to press is recorded as a BadTap with note index
                            // -1; a replayed plan skips these.
                            m_trackRecord.Add(-1, PlayerTrackRecord.PlayerInput.Type.BadTap, GameData.HitQuality.Miss, time);
                        }
                    }
                    else
                    {
                        PressNote(note, time, gesture.m_fingerId);
                    }
                }
                break;
            case InputHandler.GestureType.Drag:
                DragFinger(gesture.m_fingerId, gesture.m_delta);
                break;
            case InputHandler.GestureType.Release:
                ReleaseFinger(gesture.m_fingerId, time);
                break;
        }
    }

    /// <summary>The earliest note not yet pressed whose window holds the time.</summary>
    private NoteBase FindNoteToPress(float time)
    {
        float missWindow = GetThreshold(GameData.HitQuality.Miss);
        foreach (NoteBase note in m_notes)
        {
            // The window is symmetric: with a 0.2s Miss window, a note at 5.0s can be pressed from
            // 4.8s to 5.2s.
            if (!note.Hit && Mathf.Abs(time - note.NoteData.StartTime) <= missWindow)
            {
                return note;
            }
        }
        return null;
    }

    protected NoteBase FindNote(uint noteIndex)
    {
        // Returns null when no live note has this index.
        return m_notes.Find(note => note.NoteData.NoteIndex == noteIndex);
    }

    /// <summary>A finger goes down on the note: a tap or coin is judged at once, a hold or flick starts.</summary>
    protected void PressNote(NoteBase note, float time, int fingerId)
    {
        note.Hit = true;
        // Negative when early, positive when late; every later quality of this note is taken from
        // it.
        note.HitDelta = time - note.NoteData.StartTime;
        if (IsHold(note) || IsFlick(note.NoteData))
        {
            note.Held = true;
            // Mapping the finger lets DragFinger and ReleaseFinger reach the note; a hold reports
            // its start now, a flick only once it is made.
            m_fingerNotes[fingerId] = note;
            if (IsHold(note))
            {
                NetworkSendNoteStart(note, Vector2.zero);
            }
        }
        else
        {
            NetworkSendNoteStart(note, Vector2.zero);
            Record(note, PlayerTrackRecord.PlayerInput.Type.Tap, time, time);
            Judge(note, GetHitQuality(note.HitDelta));
        }
    }

    protected void DragFinger(int fingerId, Vector2 delta)
    {
        NoteBase note;
        FlickNote flick;
        // Only flick notes gather drag movement.
        if (m_fingerNotes.TryGetValue(fingerId, out note) && (flick = note as FlickNote) != null)
        {
            flick.TotalDelta += delta;
            // Example: drags of 30, 30 and 25 pixels along x total 85, which passes 80 and makes
            // the flick.
            if (flick.TotalDelta.magnitude >= m_flickDistance)
            {
                // The finger is unmapped first so that its release later finds no note and judges
                // nothing again.
                m_fingerNotes.Remove(fingerId);
                Flick(flick, flick.TotalDelta);
            }
        }
    }

    /// <summary>A flick in the note's direction scores the timing of its touch; any other direction misses.</summary>
    protected void Flick(NoteBase note, Vector2 flick)
    {
        // The larger axis decides, ties going horizontal: (60, -70) is Down.
        Note.Direction direction = Mathf.Abs(flick.x) >= Mathf.Abs(flick.y)
            ? (flick.x < 0f ? Note.Direction.Left : Note.Direction.Right)
            : (flick.y < 0f ? Note.Direction.Down : Note.Direction.Up);
        // The press time, rebuilt from the start and the timing of the touch, is recorded as both
        // start and end.
        float time = note.NoteData.StartTime + note.HitDelta;
        NetworkSendNoteStart(note, flick);
        Record(note, PlayerTrackRecord.PlayerInput.Type.Flick, time, time);
        Judge(note, direction == note.NoteData.FlickDirection ? GetHitQuality(note.HitDelta) : GameData.HitQuality.Miss);
    }

    /// <summary>A hold let go before its end (outside the OK window) misses, as does a flick not made.</summary>
    protected void ReleaseFinger(int fingerId, float time)
    {
        NoteBase note;
        if (!m_fingerNotes.TryGetValue(fingerId, out note))
        {
            return;
        }
        m_fingerNotes.Remove(fingerId);
        // Nothing to do when the note was already judged and removed or is no longer held.
        if (!note.Held || !m_notes.Contains(note))
        {
            return;
        }
        note.Held = false;
        note.Released = true;
        if (IsHold(note))
        {
            NetworkSendNoteRelease(note, Vector2.zero);
            // A release within the OK window of the end completes the hold: with an end at 8.0s
            // and 0.15s, letting go at 7.9s completes and at 7.8s misses.
            if (time >= note.NoteData.EndTime - GetThreshold(GameData.HitQuality.OK))
            {
                CompleteHold(note, time);
                return;
            }
        }
        // A flick released before it travelled far enough, or a hold let go early, misses.
        Judge(note, GameData.HitQuality.Miss);
    }

    private void UpdateHold(NoteBase note, float time)
    {
        HoldNote hold = note as HoldNote;
        WobbleNote wobble = note as WobbleNote;
        // Each time the note raises GenerateBeat it is cleared here, so each raise is counted
        // once.
        if ((hold != null && hold.GenerateBeat) || (wobble != null && wobble.GenerateBeat))
        {
            if (hold != null)
            {
                hold.GenerateBeat = false;
            }
            else
            {
                wobble.GenerateBeat = false;
            }
            // Holding builds damage as it goes, a beat at a time.
            GameData.HitQuality quality = GetHitQuality(note.HitDelta);
            // A beat deals damage by the press timing but adds no score or combo; those come once,
            // when the hold is judged.
            OnNoteHit(m_playerIndex, note.HitDelta);
            BeatSpawner.Spawn(quality);
            NetworkSendNoteHold(note, Vector2.zero);
        }
        if (time >= note.NoteData.EndTime)
        {
            // A copy, since entries are removed while iterating; unmapping the fingers keeps a
            // later release from judging the note again.
            foreach (KeyValuePair<int, NoteBase> finger in new List<KeyValuePair<int, NoteBase>>(m_fingerNotes))
            {
                if (finger.Value == note)
                {
                    m_fingerNotes.Remove(finger.Key);
                }
            }
            note.Held = false;
            CompleteHold(note, time);
        }
    }

    private void CompleteHold(NoteBase note, float time)
    {
        // Recorded from the press time to now, and judged by the timing of the press alone.
        Record(note, PlayerTrackRecord.PlayerInput.Type.Hold, note.NoteData.StartTime + note.HitDelta, time);
        Judge(note, GetHitQuality(note.HitDelta));
    }

    private void Judge(NoteBase note, GameData.HitQuality quality)
    {
        // A pooled note is reset when it is removed, so what the hit needs is read first.
        float delta = note.HitDelta;
        uint noteIndex = note.NoteData.NoteIndex;
        RemoveNote(note);
        // A coin never reaches NoteHit, so it adds no score, combo, damage or judged count; only a
        // touch player earns its gold.
        if (note is GoldCoinNote)
        {
            if (quality != GameData.HitQuality.Miss)
            {
                ((GoldCoinNote)note).TriggerCollectionEffect(quality);
                if (TapController.GestureControlled)
                {
                    PlayerProgression.Gold += m_goldPerCoin[(int)quality];
                }
            }
            return;
        }
        NoteHit(quality, delta, noteIndex);
    }

    private void Record(NoteBase note, PlayerTrackRecord.PlayerInput.Type type, float start, float end)
    {
        if (m_trackRecord != null)
        {
            // The recorded quality comes from the press timing.
            m_trackRecord.Add((int)note.NoteData.NoteIndex, type, GetHitQuality(note.HitDelta), start, end);
        }
    }
    #endregion

    #region The AI
    /// <summary>Plans how the AI plays a note or tap button: from the replayed run, else by the difficulty.</summary>
    public void Plan(GameObject target, uint noteIndex, float startTime, float endTime)
    {
        // Target is a lane note or a tap button; the intention is what PlayAsAI follows.
        AIIntention intention = target.AddComponent<AIIntention>();
        intention.StartTime = startTime;
        intention.EndTime = endTime;
        if (Replay != null)
        {
            // Uses the first recorded input for the same note index that is not a BadTap; with
            // none, the note is planned as a miss.
            int inputIndex = Replay.Inputs.FindIndex(i => i.NoteIndex == noteIndex && i.InputType != PlayerTrackRecord.PlayerInput.Type.BadTap);
            intention.Intention = inputIndex < 0 ? GameData.HitQuality.Miss : Replay.Inputs[inputIndex].Quality;
            if (inputIndex >= 0)
            {
                intention.StartTime = Replay.Inputs[inputIndex].StartTime;
                // The end is kept no earlier than the start.
                intention.EndTime = Mathf.Max(Replay.Inputs[inputIndex].EndTime, intention.StartTime);
            }
        }
        else
        {
            // Easy AI plays any quality, medium OK and up, hard Good and up.
            intention.Intention = (GameData.HitQuality)UnityEngine.Random.Range((int)GameData.Instance.Difficulty, 4);
            if (intention.Intention != GameData.HitQuality.Perfect)
            {
                // Late by the middle of the quality's window.
                int quality = (int)intention.Intention;
                // Example: thresholds of 0.1s and 0.05s for the drawn quality and the next one
                // make the AI press 0.075s late.
                intention.StartTime += (GetThreshold((GameData.HitQuality)quality) + GetThreshold((GameData.HitQuality)(quality + 1))) / 2f;
            }
        }
        // A planned miss is done at once, so the AI never presses and Update judges the note as
        // overdue.
        intention.Done = intention.Intention == GameData.HitQuality.Miss;
    }

    private void PlayAsAI(NoteBase note, float time)
    {
        AIIntention intention = note.GetComponent<AIIntention>();
        if (intention == null || intention.Done || time < intention.StartTime)
        {
            return;
        }
        if (!intention.HitStart)
        {
            intention.HitStart = true;
            Note data = note.NoteData;
            // The finger id is negative and differs per note: note 4 uses -5, and ReleaseFinger
            // later finds the hold by it.
            PressNote(note, time, -1 - (int)data.NoteIndex);
            if (IsFlick(data))
            {
                // A flick is made at once with a vector exactly the flick distance long in the
                // note's direction.
                Flick(note, FlickVector(data.FlickDirection));
            }
            // Only a note left held after the press needs releasing at its end time.
            intention.Holding = note.Held;
        }
        else if (intention.Holding && time >= intention.EndTime)
        {
            intention.Done = true;
            ReleaseFinger(-1 - (int)note.NoteData.NoteIndex, time);
        }
    }

    private Vector2 FlickVector(Note.Direction direction)
    {
        switch (direction)
        {
            case Note.Direction.Left: return new Vector2(-m_flickDistance, 0f);
            case Note.Direction.Right: return new Vector2(m_flickDistance, 0f);
            case Note.Direction.Up: return new Vector2(0f, m_flickDistance);
            // Every vector is exactly m_flickDistance long, the least DragFinger accepts; Down is
            // the default case.
            default: return new Vector2(0f, -m_flickDistance);
        }
    }
    #endregion

    #region Hits
    /// <summary>A tap button of the power-up phase was tapped (or missed).</summary>
    public void TapHit(GameData.HitQuality quality, float delta, TapButton button)
    {
        // Tap buttons skip Judge; OnTap gets the press time as trigger time plus delta.
        OnTap(quality, delta, button.TriggerTime + delta, button.NoteIndex);
        NoteHit(quality, delta, button.NoteIndex);
    }

    /// <summary>What every judged note does: the hit is shown and, unless missed, scores, damages, combos and charges.</summary>
    private void NoteHit(GameData.HitQuality quality, float delta, uint noteIndex)
    {
        Logger.Log(string.Format("Player {0} note {1}: {2}", m_playerIndex, noteIndex, quality));
        // Misses count too, so they lower the share of the best score that NumStars measures.
        m_notesJudged++;
        MessageSystem.Send(Message.PlayerHitNoteVFX, new MessagePayload.HitAccuracy(m_playerIndex, quality));
        if (quality == GameData.HitQuality.Miss)
        {
            // A miss breaks the combo and earns nothing further.
            m_combo = 0;
            ComboBar.SliderValue = 0f;
            return;
        }
        TotalScore += m_pointsPerHit[(int)quality];
        OnNoteHit(m_playerIndex, delta);
        m_combo++;
        ComboBar.SliderValue = (float)m_combo / m_hitsForFullCombo;
        // Combo text appears from the second hit in a row.
        if (m_combo > 1)
        {
            ComboIndicator.SpawnComboText(m_combo);
        }
        BeatSpawner.Spawn(quality);
        // The meter gains nothing while the ability runs.
        if (!m_abilityInUse)
        {
            Meter.LightUp(quality);
        }
    }

    /// <summary>A hit by the player with this index and timing deals its damage to the other player.</summary>
    public void OnNoteHit(int player, float delta)
    {
        // The quality is worked out again from the timing, so a hold's beats use the timing of its
        // press.
        GameData.HitQuality quality = GetHitQuality(delta);
        // Example: 10 base damage with modifiers 1.2, 1 and 1 adds 12.
        float damage = m_damagePerHit[(int)quality] * DamageModifier * MyAbility.DamageMultiplier * GameConfig.Instance.DamageMultiplier;
        // A hit by this player's index damages the opponent; any other index damages this player.
        PlayerBase target = player == m_playerIndex ? Opponent : this;
        target.PendingDamage += damage;
    }

    protected GameData.HitQuality GetHitQuality(float delta)
    {
        // Quality and windows come from the ability, so an active ability can change how timing is
        // judged.
        return MyAbility.GetHitQuality(delta);
    }

    protected float GetThreshold(GameData.HitQuality quality)
    {
        return MyAbility.GetThreshold(quality);
    }

    protected virtual void OnTap(GameData.HitQuality quality, float delta, float startTime, uint noteIndex)
    {
    }

    /// <summary>
    /// The network hooks do nothing here; a subclass may override them to report play to the other
    /// device.
    /// </summary>
    public virtual void NetworkSendNoteStart(NoteBase note, Vector2 flickDirection)
    {
    }

    public virtual void NetworkSendNoteHold(NoteBase note, Vector2 flickDirection)
    {
    }

    public virtual void NetworkSendNoteRelease(NoteBase note, Vector2 flickDirection)
    {
    }

    public virtual void NetworkSendAbilityStart()
    {
    }
    #endregion
}
