/*
 * Pairs two players through the Unity matchmaking service and then runs a two-party handshake over
 * UNet. FindOpponent lists public matches and joins the first one whose track, encoded in the
 * match name, is available locally; if none qualifies it creates a match. CreateChallengeMatch and
 * JoinChallengeMatch do the same for an unadvertised match that is reached by its network ID. The
 * creator becomes the server and the joiner the client, and each registers its own handlers
 * through NetMessageHandler. On connection both sides swap a GameInfo intro, and the stored
 * connection callback fires when the other side's intro arrives; a ready exchange then sets
 * RemoteReady, and Cleanup tears the session down.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using System.Collections.Generic;
using System.Text;

public class Matchmaking : MonoBehaviour
{
	/// <summary>
	/// Set in Awake with no guard, so the most recently awakened component wins. NetMessageHandler
	/// reaches Client and ClientConnectionID through this.
	/// </summary>
	private static Matchmaking s_instance;
	public static Matchmaking Instance { get { return s_instance; } }

	/// <summary>
	/// Filled by OnConnectionFromClient on the server. NetMessageHandler sends every
	/// server-to-client message to this one connection.
	/// </summary>
	public int ClientConnectionID;
	public NetworkClient Client;

	/// <summary>
	/// The server's ready reply waits on LocalReady. RemoteReady is set when the other side's ready
	/// message arrives, and a new search or join clears both.
	/// </summary>
	public bool LocalReady;
	public bool RemoteReady;

	/// <summary>
	/// Set on quit, or on suspend during a network game, and cleared when FindOpponent or
	/// JoinChallengeMatch starts.
	/// </summary>
	public bool DidPause;

	public string RemotePlayerName;
	public float RemoteCalibration;

	private NetworkMatch m_networkMatch;
	private NetworkID m_networkMatchID;
	private bool m_matchCreated;
	/// <summary>
	/// Kept from the latest create or join and invoked by the intro handlers once the peer's
	/// GameInfo arrives. It stays until the next create or join replaces it.
	/// </summary>
	private Action m_connectionCallback;
	
	
	private void Awake()
	{
		s_instance = this;
		// The NetworkMatch is added at runtime, so each Matchmaking object carries its own
		// matchmaking client.
		m_networkMatch = gameObject.AddComponent<NetworkMatch>();
		m_networkMatch.baseUri = new Uri("https://mm.unet.unity3d.com/");
	}

	public void FindOpponent( Action onSuccess, Action<string> onFailure )
	{
		RemoteReady = false;
		LocalReady = false;
		DidPause = false;

		Logger.Log( LogChannel.Networking, "Requesting list of matches, project ID is " 
			+ Application.cloudProjectId );
		// Asks for page 0 with at most 20 results, no name filter and private matches filtered
		// out, ranked around the player's level. The success flag is not checked; OnMatchList
		// treats a null or empty list by creating a match.
		m_networkMatch.ListMatches( 0, 20, string.Empty, true, PlayerProgression.Level, 1, 
			(bool success, string extendedInfo, List<MatchInfoSnapshot> responseData) => { OnMatchList( responseData, onSuccess, onFailure ); } );
	}

	private void OnApplicationQuit()
	{
		Logger.Log( LogChannel.Networking, "Application is quitting" );	
		DidPause = true;
		Cleanup();
	}

	private void OnApplicationPause( bool pauseStatus )
	{
		// Only a suspend during a network game counts. Resuming (pauseStatus false) leaves
		// DidPause unchanged.
		if ( pauseStatus && OnlineSystem.IsNetworkGame )
		{
			Logger.Log( LogChannel.Networking, "Application is suspending" );
			DidPause = true;
		}
	}
    
	public void OnMatchList( List<MatchInfoSnapshot> matchListResponse, Action onSuccess, Action<string> onFailure )
	{
		int indexToJoin = -1;

		if ( matchListResponse != null && matchListResponse.Count > 0 )
		{
			Logger.Log( LogChannel.Networking, "Match found, attempting to join" );
			// Scans in list order and stops at the first playable match, so matches whose track is
			// missing are skipped rather than failing the search.
			for ( int i = 0; i < matchListResponse.Count; ++i )
			{
				Logger.Log( LogChannel.Networking, "Match number of players:" + matchListResponse[ i ].currentSize );

				// Match names carry a serialised track AssetID as Base64 of its UTF-8 text, the
				// same encoding the create branch below produces. FromBase64String throws
				// FormatException on a name that is not valid Base64.
				string matchNameBase64 = matchListResponse[ i ].name;
				byte[] matchNameByteArray = Convert.FromBase64String(matchNameBase64);
				string matchName = Encoding.UTF8.GetString(matchNameByteArray);

				AssetID challengeTrack = new AssetID();
				challengeTrack.Deserialise( matchName );
				// We don't need to check versions because that will happen when we pass matchmaking
				challengeTrack.Variant = AssetID.Version.None;

				// The track must both be known to ContentManager and be available before it is
				// joined.
				if ( ContentManager.Instance.GetItem( challengeTrack ) != null && ContentManager.Instance.IsAvailable( challengeTrack ) )
				{
					Logger.Log( LogChannel.Networking, string.Format( "I have track {0}, joining!", challengeTrack ) );
					indexToJoin = i;
					break;
				}
				else 
				{
					Logger.Log( LogChannel.Networking, string.Format( "I don't have track {0}", challengeTrack.ToString() ) );
				}
			}

			if ( indexToJoin >= 0 )
			{
				m_networkMatch.JoinMatch( matchListResponse[ indexToJoin ].networkId, string.Empty, string.Empty, string.Empty, PlayerProgression.Level, 1, 
					(bool success, string extendedInfo, MatchInfo responseData) => 
					{ 
						if (success)
						{
							OnMatchJoined( responseData, onSuccess, onFailure );
						}
						else
						{
							onFailure( extendedInfo );
						}
					} );
			}
		}

		// Reached when the list is null or empty, or when no listed track is playable. After a
		// join starts, indexToJoin holds the joined index, so the join and create branches never
		// both run.
		if ( indexToJoin == -1 )
		{
			Logger.Log( LogChannel.Networking, "No matches found, creating one" );

			// For example, a track text of "abc" becomes UTF-8 bytes 61 62 63 and the match name
			// "YWJj", which OnMatchList on another device decodes back to "abc".
			string matchName = string.Format("{0}", GameData.Instance.CurrentTrackWithDifficulty.ToString() );
			byte[] byteArray = Encoding.UTF8.GetBytes(matchName);
			string matchNameBase64 = Convert.ToBase64String(byteArray);

			Logger.Log( LogChannel.Networking, "Match name is " + matchNameBase64 );
			// Creates an advertised two-player match at the player's level. On success
			// OnMatchCreate makes this device the server.
			m_networkMatch.CreateMatch( matchNameBase64, 2, true, string.Empty, string.Empty, string.Empty, PlayerProgression.Level, 1, 
				(bool success, string extendedInfo, MatchInfo responseData) => 
					{ 
						if (success)
						{
							OnMatchCreate( responseData, onSuccess, onFailure );
						}
						else
						{
							onFailure( extendedInfo );
						}
					} );
		}
	}

	/// <summary>
	/// Follows the create branch of OnMatchList, but the match is unadvertised and uses a level
	/// target of 0, so it is reached only by its network ID. onSuccess receives that ID and the
	/// unencoded match name as soon as the match exists. onClientConnection is kept for when the
	/// joiner's intro arrives.
	/// </summary>
	public void CreateChallengeMatch( Action<NetworkID, string> onSuccess, Action<string> onFailure, Action onClientConnection )
	{
		string matchName = string.Format("{0}", GameData.Instance.CurrentTrackWithDifficulty.ToString() );
		byte[] byteArray = Encoding.UTF8.GetBytes(matchName);
		string matchNameBase64 = Convert.ToBase64String(byteArray);

		Logger.Log( LogChannel.Networking, "Match name is " + matchNameBase64 );
		m_networkMatch.CreateMatch( matchNameBase64, 2, false, string.Empty, string.Empty, string.Empty, 0, 1, 
			(bool success, string extendedInfo, MatchInfo matchResponse) => 
				{ 
					if ( success )
					{
						Logger.Log( LogChannel.Networking, "Create match succeeded" );
						m_matchCreated = true;
						m_networkMatchID = matchResponse.networkId;
						OnlineSystem.IsClient = false;
						OnlineSystem.IsServer = true;
						Utility.SetAccessTokenForNetwork( matchResponse.networkId, matchResponse.accessToken );
						// Handlers are registered only after IsServer is set, because
						// RegisterHandler picks server or client registration from those flags.
						NetMessageHandler.RegisterHandler( MsgType.Connect, OnConnectionFromClient );
						NetMessageHandler.RegisterHandler( MsgType.Disconnect, OnDisconnectedFromClient );
						NetMessageHandler.RegisterHandler( CustomMessages.k_introMessageID, OnServerReceivedRemoteData );
						NetMessageHandler.RegisterHandler( CustomMessages.k_ready, OnServerReceivedReadyMessage );
						NetworkServer.Listen( matchResponse, 9000 );
						m_connectionCallback = onClientConnection;
						onSuccess( m_networkMatchID, matchName );
					}
					else
					{
						onFailure( extendedInfo );
					}
				} );
	}

	/// <summary>
	/// Server setup for a match created by FindOpponent. Here onSuccess becomes the connection
	/// callback, so FindOpponent reports success only once an opponent's intro has arrived, not
	/// merely once the match exists.
	/// </summary>
	public void OnMatchCreate( MatchInfo matchResponse, Action onSuccess, Action<string> onFailure )
	{
		Logger.Log( LogChannel.Networking, "Create match succeeded" );
		m_matchCreated = true;
		m_networkMatchID = matchResponse.networkId;
		OnlineSystem.IsClient = false;
		OnlineSystem.IsServer = true;
		Utility.SetAccessTokenForNetwork( matchResponse.networkId, matchResponse.accessToken );
		NetMessageHandler.RegisterHandler( MsgType.Connect, OnConnectionFromClient );
		NetMessageHandler.RegisterHandler( MsgType.Disconnect, OnDisconnectedFromClient );
		NetMessageHandler.RegisterHandler( CustomMessages.k_introMessageID, OnServerReceivedRemoteData );
		NetMessageHandler.RegisterHandler( CustomMessages.k_ready, OnServerReceivedReadyMessage );
		NetworkServer.Listen( matchResponse, 9000 );
		m_connectionCallback = onSuccess;
	}

	/// <summary>
	/// Resets the handshake flags, then joins by the raw ulong ID cast to NetworkID, with an empty
	/// password and level 0. A successful join continues in OnMatchJoined.
	/// </summary>
	public void JoinChallengeMatch( ulong networkID, Action onSuccess, Action<string> onFailure )
	{
		RemoteReady = false;
		LocalReady = false;
		DidPause = false;

		Logger.Log( LogChannel.Networking, "Attempting to join match" );
		m_networkMatch.JoinMatch( (NetworkID)networkID, string.Empty, string.Empty, string.Empty, 0, 1, 
			(bool success, string extendedInfo, MatchInfo responseData) => 
					{ 
						if (success)
						{
							OnMatchJoined( responseData, onSuccess, onFailure );
						}
						else
						{
							onFailure( extendedInfo );
						}
					} );
	}

	/// <summary>
	/// The role is read from OnlineSystem, so at most one branch runs. A second call finds both
	/// flags false and only marks the current challenge invalid again. DestroyMatch completes
	/// asynchronously, and OnMatchDestroyed only logs the outcome.
	/// </summary>
	public void Cleanup()
	{
		if ( OnlineSystem.IsServer )
		{
			m_networkMatch.DestroyMatch( m_networkMatchID, 1, OnMatchDestroyed );
            NetMessageHandler.UnregisterHandler( MsgType.Connect );
            NetMessageHandler.UnregisterHandler( MsgType.Disconnect );
            NetMessageHandler.UnregisterHandler( CustomMessages.k_introMessageID );
            NetMessageHandler.UnregisterHandler( CustomMessages.k_ready );
            NetworkServer.DisconnectAll();
            m_matchCreated = false;
            // Invalid marks that no match is held.
            m_networkMatchID = NetworkID.Invalid;
		}
		else if ( OnlineSystem.IsClient )
		{
			Client.Disconnect();
			NetMessageHandler.UnregisterHandler( MsgType.Connect );
			NetMessageHandler.UnregisterHandler( MsgType.Disconnect );
			NetMessageHandler.UnregisterHandler( CustomMessages.k_introMessageID );
			NetMessageHandler.UnregisterHandler( CustomMessages.k_ready );
			// Client is cleared only after the unregister calls, because
			// NetMessageHandler.UnregisterHandler reaches the handlers through
			// Matchmaking.Instance.Client and only logs when it is null.
			Client = null;
		}
		
		OnlineSystem.IsClient = false;
		OnlineSystem.IsServer = false;
		if ( OnlineSystem.Instance.CurrentChallengeMatch != null )
		{
			// Any ChallengeMatch still referenced is marked invalid, whichever role this device
			// had.
			OnlineSystem.Instance.CurrentChallengeMatch.CurrentState = ChallengeMatch.State.invalid;
		}
	}

	public void OnMatchDestroyed( bool success, string extendedInfo )
	{
		if ( success ) 
		{
			Logger.Log( LogChannel.Networking, "Match destroyed" );
		}
		else
		{
			Logger.Log( LogChannel.Networking, "Match failed to destroy: " + extendedInfo );
		}
	}

	public void OnMatchJoined( MatchInfo matchJoin, Action onSuccess, Action<string> onFailure )
	{
		Logger.Log( LogChannel.Networking, "Join match succeeded" );

		// Refuses to join while this instance still holds a created match, reporting through
		// onFailure. m_matchCreated is cleared only by Cleanup's server branch.
		if (m_matchCreated)
		{
			Logger.LogWarning( LogChannel.Networking, "Match already set up, aborting..." );
			onFailure( "Match already set up" );
			return;
		}

		OnlineSystem.IsClient = true;
		OnlineSystem.IsServer = false;
		Utility.SetAccessTokenForNetwork( matchJoin.networkId, matchJoin.accessToken );
		Client = new NetworkClient();
		// IsClient is set and Client is created before registering, since RegisterHandler routes
		// to Matchmaking.Instance.Client when IsClient is true.
		NetMessageHandler.RegisterHandler( MsgType.Connect, OnClientConnectedToServer );
		NetMessageHandler.RegisterHandler( MsgType.Disconnect, OnClientDisconnectedFromServer );
		NetMessageHandler.RegisterHandler( CustomMessages.k_introMessageID, OnClientReceivedGameData );
		NetMessageHandler.RegisterHandler( CustomMessages.k_ready, OnClientReceivedReadyMessage );
		Client.Connect( matchJoin );
		m_connectionCallback = onSuccess;
	}

	/// <summary>
	/// Both sides send an intro on connect: the client from here, the server from
	/// OnConnectionFromClient. Each side fires its callback when the other's intro arrives.
	/// </summary>
	public void OnClientConnectedToServer( NetworkMessage msg )
	{
		Logger.Log( LogChannel.Networking, "This client connected to a remote server" );

		CustomMessages.GameInfo gameInfo = new CustomMessages.GameInfo();
		gameInfo.Arena = PlayerProgression.SelectedArena.Serialise();
		gameInfo.Champion = PlayerProgression.SelectedChampion.Serialise();
		gameInfo.Character = PlayerProgression.SelectedCharacter.Serialise();
		gameInfo.Track = GameData.Instance.CurrentTrackWithDifficulty.Serialise();
		gameInfo.Name = PlayerProgression.Name;
		gameInfo.CalibrationOffset = AudioLatency.CalibrationOffset;

		NetMessageHandler.SendMessage( CustomMessages.k_introMessageID, gameInfo );
	}

	public void OnConnectionFromClient( NetworkMessage msg )
	{
		Logger.Log( LogChannel.Networking, "This server received a connection from a client" );

		// Stored so later server sends, which go through NetMessageHandler.SendMessageToClient,
		// reach this client. A second connection would overwrite it.
		ClientConnectionID = msg.conn.connectionId;

		CustomMessages.GameInfo gameInfo = new CustomMessages.GameInfo();
		gameInfo.Arena = PlayerProgression.SelectedArena.Serialise();
		gameInfo.Champion = PlayerProgression.SelectedChampion.Serialise();
		gameInfo.Character = PlayerProgression.SelectedCharacter.Serialise();
		gameInfo.Track = GameData.Instance.CurrentTrackWithDifficulty.Serialise();
		gameInfo.Name = PlayerProgression.Name;
		gameInfo.CalibrationOffset = AudioLatency.CalibrationOffset;

		NetMessageHandler.SendMessage( CustomMessages.k_introMessageID, gameInfo );
	}

	public void OnDisconnectedFromClient( NetworkMessage msg )
	{
		Logger.Log( LogChannel.Networking, "Server: Client has disconnected" );
		// Any disconnect tears down the whole session through Cleanup, which also clears the role
		// flags.
		Cleanup();
	}

	public void OnClientDisconnectedFromServer( NetworkMessage msg )
	{
		Logger.Log( LogChannel.Networking, "Client: Lost connection to server" );
		Cleanup();
	}

	public void OnClientReceivedGameData( NetworkMessage msg )
	{
		Logger.Log( LogChannel.Networking, "Client received server game data" );

		// The client adopts the server's choices by overwriting index 0 of the arena, character
		// and champion lists, and it also adopts the track.
		CustomMessages.GameInfo gameInfo = msg.ReadMessage<CustomMessages.GameInfo>();
		
		AssetID arenaID = new AssetID();
		AssetID trackID = new AssetID();
		AssetID championID = new AssetID();
		AssetID characterID = new AssetID();

		arenaID.Deserialise( gameInfo.Arena );
		trackID.Deserialise( gameInfo.Track );
		championID.Deserialise( gameInfo.Champion );
		characterID.Deserialise( gameInfo.Character );
		
		// Override game data to reflect the information selected by the challenger
		GameData.Instance.Arenas[0] = arenaID;
		GameData.Instance.Characters[0] = characterID;
		GameData.Instance.Champions[0] = championID;
		// The track is stored without a variant, and its variant is turned into Difficulty
		// instead.
		GameData.Instance.CurrentTrack = new AssetID( trackID.ID, AssetID.Version.None );
		GameData.Instance.Difficulty = Utils.ConvertAssetVariantToDifficulty( trackID.Variant );

		Logger.Log( LogChannel.Networking, string.Format( "Server player is called {0}, has arena {1}, character {2}, champion {3}, track {4}",
			gameInfo.Name, arenaID, characterID, championID, trackID ) );

		RemotePlayerName = gameInfo.Name;
		RemoteCalibration = gameInfo.CalibrationOffset;

		m_connectionCallback();
	}

	public void OnServerReceivedRemoteData( NetworkMessage msg )
	{
		Logger.Log( LogChannel.Networking, "Server received client data" );

		// The server ignores the client's Track field. It keeps its own track and takes only
		// arena, champion and character from the client.
		CustomMessages.GameInfo gameInfo = msg.ReadMessage<CustomMessages.GameInfo>();

		AssetID arenaID = new AssetID();
		AssetID championID = new AssetID();
		AssetID characterID = new AssetID();
		
		arenaID.Deserialise( gameInfo.Arena );
		championID.Deserialise( gameInfo.Champion );
		characterID.Deserialise( gameInfo.Character );
		
		// Override game data to reflect the information selected by the challenger
		GameData.Instance.Arenas[0] = arenaID;
		GameData.Instance.Characters[0] = characterID;
		GameData.Instance.Champions[0] = championID;
		
		Logger.Log( LogChannel.Networking, string.Format( "Client player is called {0}, has arena {1}, character {2}, champion {3}",
			gameInfo.Name, arenaID, characterID, championID ) );

		RemotePlayerName = gameInfo.Name;
		RemoteCalibration = gameInfo.CalibrationOffset;
	
		m_connectionCallback();
	}

	/// <summary>
	/// Only the client starts the ready exchange; the server answers from
	/// OnServerReceivedReadyMessage.
	/// </summary>
	public void SendReadyMessage()
	{
		if ( OnlineSystem.IsClient )
		{
			NetMessageHandler.SendMessage( CustomMessages.k_ready, new CustomMessages.Ready() );
		}
		else
		{
			Logger.LogWarning( LogChannel.Networking, "I'm not a client, why am I sending this?" );
		}
	}

	public void OnClientReceivedReadyMessage( NetworkMessage msg )
	{
		RemoteReady = true;
	}

	public void OnServerReceivedReadyMessage( NetworkMessage msg )
	{
		RemoteReady = true;

		if ( OnlineSystem.IsServer )
		{
			// If the local player is already ready, the reply goes out at once. Otherwise a
			// coroutine holds it until LocalReady is true, so the client's RemoteReady means both
			// players are ready.
			if ( LocalReady )
			{
				NetMessageHandler.SendMessage( CustomMessages.k_ready, new CustomMessages.Ready() );
			}
			else
			{
				StartCoroutine( SendServerReadyMessage() );
			}
		}
		else
		{
			Logger.LogWarning( LogChannel.Networking, "I'm not a server, why am I receiving this?" );
		}
	}

	/// <summary>
	/// Polls LocalReady once per frame with no timeout. It runs until LocalReady is set or the
	/// coroutine stops with its object.
	/// </summary>
	private System.Collections.IEnumerator SendServerReadyMessage()
	{
		while ( !LocalReady )
		{
			yield return null;
		}

		NetMessageHandler.SendMessage( CustomMessages.k_ready, new CustomMessages.Ready() );
	}
}
