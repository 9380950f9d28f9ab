/*
 * Routes UNet handler registration and message sends to the right side using OnlineSystem's role
 * flags: NetworkServer when hosting, Matchmaking.Instance.Client when joined. The role used at
 * registration is remembered, so unregistration goes to the same side. Server sends go to
 * Matchmaking.Instance.ClientConnectionID, and GetRTT reports round-trip time for the active role.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetMessageHandler : MonoBehaviour
{
	/// <summary>
	/// Set only by RegisterHandler and never reset, so they keep the last registered role.
	/// UnregisterHandler relies on them instead of on OnlineSystem.
	/// </summary>
	private static bool m_isServer;
	private static bool m_isClient;

	public static void RegisterHandler( short messageID, NetworkMessageDelegate callback )
	{
		if (OnlineSystem.IsServer)
		{
			Logger.Log(string.Format( "Registered server handler for type {0}, callback {1}", messageID, callback.ToString() ) );
			NetworkServer.RegisterHandler(messageID, callback);

			m_isServer = true;
			m_isClient = false;
		}
		else if (OnlineSystem.IsClient)
		{
			m_isClient = true;
			m_isServer = false;

			if (Matchmaking.Instance != null)
			{
				Logger.Log(string.Format( "Registered client handler for type {0}, callback {1}", messageID, callback.ToString() ) );				
				// Client must already exist here; OnMatchJoined creates it before registering.
				Matchmaking.Instance.Client.RegisterHandler(messageID, callback);
			}
			else
			{
				Logger.Log("Matchmaking system not present - this is OK if you just stopped game execution in Unity");
			}
		}
		else
		{
			Logger.LogWarning("This is neither client nor server, ignoring network message handler registration");
		}
	}

	public static void UnregisterHandler( short messageID )
	{
		if (m_isServer)
		{
			NetworkServer.UnregisterHandler( messageID );
			Logger.Log(string.Format( "Removed server handler for type {0}", messageID ) );
		}
		else if (m_isClient)
		{
			if (Matchmaking.Instance != null)
			{
				// Client is null once Cleanup's client branch has finished, hence this check.
				if (Matchmaking.Instance.Client != null)
				{
					Matchmaking.Instance.Client.UnregisterHandler(messageID);
					Logger.Log(string.Format( "Removed client handler for type {0}", messageID ) );
				}
				else
				{
					Logger.Log( "Failed to remove handler, client is no longer there (this is not necessarily an error)");
				}
			}
			else
			{
				Logger.Log("Matchmaking system not present - this is OK if you just stopped game execution in Unity");
			}
		}
		else
		{
			Logger.LogWarning("This is neither client nor server, ignoring network message handler unregistration");
		}
	}

	public static void SendMessage( short messageID, MessageBase message )
	{
		if (OnlineSystem.IsServer)
		{
			SendMessageToClient(messageID, message);
		}
		else if (OnlineSystem.IsClient)
		{
			SendMessageToServer(messageID, message);
		}
		else
		{
			Logger.LogWarning("This is neither client nor server, ignoring message send");
		}
	}

	private static void SendMessageToServer( short messageID, MessageBase message )
	{
		if (Matchmaking.Instance != null)
		{
			// A send made before the connection completes or after a disconnect is dropped with a
			// log line.
			if (Matchmaking.Instance.Client != null && Matchmaking.Instance.Client.isConnected)
			{
				Matchmaking.Instance.Client.Send(messageID, message);
			}			
			else
			{
				Logger.Log("Client no longer connected to server, can't send message");
			}
		}
		else
		{
			Logger.Log("Matchmaking system not present - this is OK if you just stopped game execution in Unity");
		}
	}

	private static void SendMessageToClient( short messageID, MessageBase message )
	{
		if (Matchmaking.Instance != null)
		{
			// The target is the connection stored by OnConnectionFromClient. Before any client
			// connects, it still holds its default value.
			NetworkServer.SendToClient(Matchmaking.Instance.ClientConnectionID, messageID, message);
		}
		else
		{
			Logger.Log("Matchmaking system not present - this is OK if you just stopped game execution in Unity");
		}
	}

	public static float GetRTT()
	{
		float rtt=0f;

		if (OnlineSystem.IsNetworkGame)
		{
			if (OnlineSystem.IsClient)
			{
				rtt = Matchmaking.Instance.Client.GetRTT();
			}
			else
			{
				byte err;
				
				// Each non-null connection overwrites rtt, so the last one's value is returned.
				// With no connections, or outside a network game, 0 is returned. A non-Ok error is
				// only logged, and rtt keeps what GetCurrentRtt returned.
				foreach (NetworkConnection thisConnection in NetworkServer.connections)
				{
					if ( thisConnection != null )
					{
						rtt = NetworkTransport.GetCurrentRtt( thisConnection.hostId, thisConnection.connectionId, out err );
						
						NetworkError networkError = (NetworkError)err;
						if ( networkError != NetworkError.Ok )
						{
							Logger.LogWarning( string.Format( "GetRTT failed with code {0}", networkError.ToString() ) );
						}
					}
				}
			}
		}
		else
		{
			Logger.LogWarning( "Can't get RTT for a non-existent network connection" );
		}

		return rtt;
	}
}
