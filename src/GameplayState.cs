/*
 * Runs one match from setup to outro. On entering, it subscribes to the match messages and starts
 * a coroutine. That coroutine loads the track, creates both sides' beasts, arena halves and
 * players, and wires opponents and abilities before asking for the Battle screen. When the
 * countdown completes, the track starts, and the damage resolver starts too when offline or on the
 * host. Each LateUpdate then watches the battle bar, the track and the network link, and EndMatch
 * stops everything before a result screen is requested.
 */
using System.Collections;
using System.Collections.Generic;
using BrainCloud;
using BrainCloud.Common;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The Gameplay state: builds the match for the current mode (who plays each side, their champions' beasts
/// and abilities, the arena and the track), starts the Battle screen's countdown and then the track, and
/// ends the match in a KO, a win, a loss or a draw that leads to its outro.
/// </summary>
public class GameplayState : UIState
{
    [SerializeField] private Track m_track;
    [SerializeField] private DamageResolver m_damageResolver;
    [SerializeField] private BeastHandler m_beastHandler;
    [SerializeField] private BattleBar m_battleBar;
    [SerializeField] private GameplayUI m_gameplayUI;
    /// <summary>Where each side's player and arena half go (0 on the left, 1 on the right).</summary>
    [SerializeField] private Transform[] m_playerSlots;
    [SerializeField] private Transform[] m_arenaSlots;
    [SerializeField] private AbilityMeter[] m_meters;
    [SerializeField] private ComboBar[] m_comboBars;
    [SerializeField] private ComboIndicator[] m_comboIndicators;
    [SerializeField] private BeatSpawner[] m_beatSpawners;
    [SerializeField] private GameObject m_touchPlayerPrefab;
    [SerializeField] private GameObject m_aiPlayerPrefab;
    [SerializeField] private GameObject m_remotePlayerPrefab;
    [SerializeField] private float m_slowDownTimeScale = 0.3f;

    private PlayerBase[] m_players = new PlayerBase[2];
    /// <summary>The local player's run, kept for races against it.</summary>
    private PlayerTrackRecord m_localRecord;
    private bool m_matchOver;
    private bool m_wasNetworkGame;
    private bool m_wasServer;
    private List<Note> m_modeSwitches;
    private int m_nextModeSwitch;

    public override void OnStateEnter()
    {
        base.OnStateEnter();
        MenuMusic.Instance.StopPlaying();
        // The same five handlers are removed again in OnDestroy.
        MessageSystem.Receive(Message.CountdownComplete, OnCountdownComplete);
        MessageSystem.Receive(Message.TriggerSlowDown, OnTriggerSlowDown);
        MessageSystem.Receive(Message.CancelSlowDown, OnCancelSlowDown);
        MessageSystem.Receive(Message.QuitGame, OnQuitGame);
        MessageSystem.Receive(Message.RetryGame, OnRetryGame);
        StartCoroutine(SetUpMatch());
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.CountdownComplete, OnCountdownComplete);
        MessageSystem.StopReceiving(Message.TriggerSlowDown, OnTriggerSlowDown);
        MessageSystem.StopReceiving(Message.CancelSlowDown, OnCancelSlowDown);
        MessageSystem.StopReceiving(Message.QuitGame, OnQuitGame);
        MessageSystem.StopReceiving(Message.RetryGame, OnRetryGame);
        if (m_wasNetworkGame && OnlineSystem.IsClient)
        {
            NetMessageHandler.UnregisterHandler(CustomMessages.k_pendingDamageUpdate);
        }
        // Restores normal speed in case the object goes away while a slow-down is in effect.
        Time.timeScale = 1f;
    }

    private IEnumerator SetUpMatch()
    {
        GameData data = GameData.Instance;
        // In these modes, slot 0's character, champion and arena come from the single-player
        // values for the current track, overwriting what GameData held.
        if (data.CurrentMode == GameData.GameMode.Solo || data.CurrentMode == GameData.GameMode.RecordingAsyncChallenge)
        {
            SinglePlayerValues opponents = Resources.Load<GameObject>("Singleplayer/SinglePlayerValues").GetComponent<SinglePlayerValues>();
            opponents.GetOpponentValues(data.CurrentTrack, out data.Characters[0], out data.Champions[0], out data.Arenas[0]);
        }

        TrackContent track = (TrackContent)ContentManager.Instance.GetItem(data.CurrentTrack);
        // The track content and its audio both finish loading before the chart is handed to
        // m_track with the chosen difficulty.
        yield return track.LoadCoroutine();
        yield return track.LoadAudio();
        m_track.Load(track, data.Difficulty);

        // The network role is captured here so LateUpdate can tell a dropped link from a game that
        // was never online.
        m_wasNetworkGame = OnlineSystem.IsNetworkGame;
        m_wasServer = OnlineSystem.IsServer;
        for (int i = 0; i < 2; i++)
        {
            ChampionContent champion = (ChampionContent)ContentManager.Instance.GetItem(data.Champions[i]);
            yield return champion.LoadCoroutine();
            m_beastHandler.CreateBeast(i, champion.ChampionPrefab);

            ArenaContent arena = (ArenaContent)ContentManager.Instance.GetItem(data.Arenas[i]);
            yield return arena.LoadCoroutine();
            // Side 0 takes the arena's left half and side 1 its right; a missing half is skipped.
            GameObject half = i == 0 ? arena.LeftArena : arena.RightArena;
            if (half != null)
            {
                Instantiate(half, m_arenaSlots[i], false);
            }

            m_players[i] = CreatePlayer(i, champion);
        }
        // This is a second pass because each player's Opponent and each ability's Players array
        // need both players to exist.
        for (int i = 0; i < 2; i++)
        {
            m_players[i].Opponent = m_players[1 - i];
            // The champion was already loaded in the first pass, so it is only looked up again
            // here.
            CreateAbility(i, (ChampionContent)ContentManager.Instance.GetItem(data.Champions[i]));
        }
        m_damageResolver.Players = m_players;
        if (m_wasNetworkGame && OnlineSystem.IsClient)
        {
            // The host resolves the damage and the client shows what it sends.
            NetMessageHandler.RegisterHandler(CustomMessages.k_pendingDamageUpdate, OnPendingDamageUpdate);
        }
        RequestScreenChange("Battle");
    }

    private PlayerBase CreatePlayer(int index, ChampionContent champion)
    {
        GameObject prefab = m_aiPlayerPrefab;
        // Side 1 is always a touch player, and in a local duel both sides are. Otherwise side 0 is
        // remote in a network game and AI elsewhere.
        if (index == 1 || GameData.Instance.CurrentMode == GameData.GameMode.LocalDuel)
        {
            prefab = m_touchPlayerPrefab;
        }
        else if (m_wasNetworkGame)
        {
            prefab = m_remotePlayerPrefab;
        }
        GameObject instance = Instantiate(prefab, m_playerSlots[index], false);
        PlayerBase player = instance.GetComponent<PlayerBase>();
        PlayerTrackRecord record = null;
        // Only touch players record their run. Only side 1's record is kept for storing, so in a
        // local duel side 0's record stays with its player.
        if (player is TouchPlayer)
        {
            GameData data = GameData.Instance;
            record = new PlayerTrackRecord(data.CurrentTrackWithDifficulty, m_track);
            record.Name = PlayerProgression.Name;
            record.CharacterID = data.Characters[index];
            record.ChampionID = data.Champions[index];
            record.ArenaID = data.Arenas[index];
            if (index == 1)
            {
                m_localRecord = record;
            }
        }
        else if (!(player is RemoteNetworkPlayer))
        {
            // The AI side (neither touch nor remote) is given the recorded run from GameData,
            // which is null when there is no run to race.
            player.Replay = GameData.Instance.RecordedPlayerData;
        }
        player.Setup(index, m_track, record);
        player.DamageModifier = champion.DamageModifier;
        player.Meter = m_meters[index];
        player.ComboBar = m_comboBars[index];
        player.ComboIndicator = m_comboIndicators[index];
        player.BeatSpawner = m_beatSpawners[index];
        // The combo bar is also told its side directly, apart from the player that holds it.
        m_comboBars[index].PlayerIndex = index;
        return player;
    }

    /// <summary>The champion's special ability, made for the player and joined to the battle before it starts.</summary>
    private void CreateAbility(int index, ChampionContent champion)
    {
        Ability ability = Instantiate(champion.SpecialAbility, m_players[index].transform, false).GetComponent<Ability>();
        ability.Meter = m_meters[index];
        ability.Players = m_players;
        ability.PlayerIndex = index;
        ability.DamageResolver = m_damageResolver;
        ability.BeastHandler = m_beastHandler;
        ability.BattleBar = m_battleBar;
        ability.GameplayUI = m_gameplayUI;
        ability.Track = m_track;
        m_players[index].MyAbility = ability;
    }

    private void OnCountdownComplete(object data)
    {
        // Cleared here so that a retried match is checked again by LateUpdate.
        m_matchOver = false;
        // Mode switch notes are collected in the order m_track.Notes holds them, and
        // m_nextModeSwitch walks through them during play.
        m_modeSwitches = m_track.Notes.FindAll(note => note.NoteType == Note.Type.ModeSwitch);
        m_nextModeSwitch = 0;
        m_track.Play();
        // A network client never runs the resolver; its damage arrives through
        // OnPendingDamageUpdate.
        if (!m_wasNetworkGame || m_wasServer)
        {
            m_damageResolver.StartDamageResolver();
        }
    }

    private void OnPendingDamageUpdate(NetworkMessage message)
    {
        // Sides are mirrored on the client: the host's player 1 is this device's player 0.
        CustomMessages.Damage damage = message.ReadMessage<CustomMessages.Damage>();
        // For example, the host's client-side pending damage lands on this device's player 1.
        m_players[1].PendingDamage = damage.m_clientPendingDamage;
        m_players[0].PendingDamage = damage.m_serverPendingDamage;
        // Applies the host's values at once instead of computing damage on this device.
        m_damageResolver.ResolvePendingDamage();
    }

    // LateUpdate, as UIState's own Update runs its screens.
    private void LateUpdate()
    {
        if (!m_track.IsPlaying || m_matchOver)
        {
            return;
        }
        // Fires only when a game that began online is no longer networked.
        if (m_wasNetworkGame && !OnlineSystem.IsNetworkGame)
        {
            // The link is gone: the host's opponent left, or the client lost the host.
            EndMatch();
            if (m_wasServer)
            {
                RequestScreenChange("OpponentDisconnected");
            }
            else
            {
                MessageSystem.Send(Message.LostConnection);
            }
            return;
        }
        SendModeSwitchCountdowns();
        // With a LosePoint of 0.1, a position at or below 0.1 is a KO win for side 1, and one at
        // or above 0.9 is a KO win for side 0.
        if (m_battleBar.NormalisedPosition <= m_battleBar.LosePoint || m_battleBar.NormalisedPosition >= 1f - m_battleBar.LosePoint)
        {
            int winner = m_battleBar.NormalisedPosition <= m_battleBar.LosePoint ? 1 : 0;
            EndMatch();
            GameData.Instance.WinningPlayer = m_players[winner];
            StoreRecordedRun();
            MessageSystem.Send(Message.PlayerWonByKO, winner);
            RequestScreenChange("KOOutro");
        }
        else if (m_track.IsFinished)
        {
            EndMatch();
            StoreRecordedRun();
            // A bar ending within float tolerance of the middle is a draw with no winning player.
            if (Mathf.Approximately(m_battleBar.NormalisedPosition, 0.5f))
            {
                GameData.Instance.WinningPlayer = null;
                RequestScreenChange("DrawOutro");
                return;
            }
            // Below the middle side 1 wins. Side 1's win shows WinOutro and side 0's win shows
            // LoseOutro.
            int winner = m_battleBar.NormalisedPosition < 0.5f ? 1 : 0;
            GameData.Instance.WinningPlayer = m_players[winner];
            MessageSystem.Send(Message.PlayerWon, winner);
            RequestScreenChange(winner == 1 ? "WinOutro" : "LoseOutro");
        }
    }

    /// <summary>The countdown for the next phase starts with each mode switch in the chart.</summary>
    private void SendModeSwitchCountdowns()
    {
        // A loop, so that several switches passed in one frame each send their own countdown.
        while (m_nextModeSwitch < m_modeSwitches.Count && m_track.GetTime() >= m_modeSwitches[m_nextModeSwitch].StartTime)
        {
            m_nextModeSwitch++;
            // The counter is raised before the test. The first, third and other odd switches start
            // the power-up countdown, and the even ones start the dance countdown.
            MessageSystem.Send(m_nextModeSwitch % 2 == 1 ? Message.TriggerPowerUpCountdown : Message.TriggerDanceCountdown);
        }
    }

    /// <summary>A match played to be recorded, or a race, stores the local player's run for others to race.</summary>
    private void StoreRecordedRun()
    {
        GameData data = GameData.Instance;
        bool recorded = data.CurrentMode == GameData.GameMode.RecordingAsyncChallenge || data.RecordedPlayerData != null;
        // Nothing is stored outside a recording or a race, without a local record, or when the
        // brainCloud session is not authenticated.
        if (!recorded || m_localRecord == null || !BrainCloudWrapper.GetBC().IsAuthenticated())
        {
            return;
        }
        m_localRecord.Completed = true;
        // The end time is the track time when the match ended, whether by KO or at the end of the
        // track.
        m_localRecord.EndTime = m_track.GetTime();
        // The run is saved as a global entity of type track with read and write access, its JSON
        // taken from the record's Serialise. Success and failure are only logged.
        BrainCloudWrapper.GetBC().GlobalEntityService.CreateEntity("track", -1, new ACL(ACL.Access.ReadWrite).ToJsonString(), m_localRecord.Serialise().ToString(),
            (response, cbObject) => Logger.Log("Stored the recorded run"),
            (status, reasonCode, error, cbObject) => Logger.LogWarning("Failed to store the recorded run: " + error));
    }

    private void EndMatch()
    {
        // Set first, so LateUpdate stops checking results from the next frame on.
        m_matchOver = true;
        m_track.Stop();
        m_damageResolver.StopDamageResolver();
        // Resets any slow-down, so the outro plays at normal speed.
        Time.timeScale = 1f;
        PlayerProgression.HasPlayedAGame = true;
        MessageSystem.Send(Message.SaveDataChanged);
    }

    private void OnTriggerSlowDown(object data)
    {
        Time.timeScale = m_slowDownTimeScale;
        MessageSystem.Send(Message.SFX_StartBulletTime);
    }

    private void OnCancelSlowDown(object data)
    {
        // Once the match is over, EndMatch has already set the scale to 1. The sound message is
        // sent in either case.
        if (!m_matchOver)
        {
            Time.timeScale = 1f;
        }
        MessageSystem.Send(Message.SFX_StopBulletTime);
    }

    private void OnQuitGame(object data)
    {
        EndMatch();
        // Matchmaking is cleaned up only while a network link is still up.
        if (OnlineSystem.IsNetworkGame)
        {
            Matchmaking.Instance.Cleanup();
        }
        StateControl.RequestStateChange("FrontEnd");
    }

    /// <summary>The same match again: the Battle screen is entered afresh, which resets the players.</summary>
    private void OnRetryGame(object data)
    {
        // Stops the current run first, so the track and damage resolver are not left running into
        // the new Battle screen.
        EndMatch();
        RequestScreenChange("Battle");
    }
}
