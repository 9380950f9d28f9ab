// Stand-in for Unity's UNET NetworkServer (UnityEngine.Networking): the one server of the process. It listens
// for a match's network ID; a NetworkClient connecting to that match gets a connection, the server's Connect
// handler runs, and messages go both ways through the in-process wire (StandInNetwork).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
        // Indexed by connection ID; IDs start at 1 and are not reused, and a closed connection leaves null.
        private static readonly List<NetworkConnection> s_connections = new List<NetworkConnection> { null };
        private static readonly ReadOnlyCollection<NetworkConnection> s_connectionsView = s_connections.AsReadOnly();
        private static int s_hostId = -1;
        private static bool s_listening;
        private static NetworkID s_listenMatch;

        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return s_connectionsView; }
        }

        /// <summary>Listens for clients connecting to the match (through the relay; the port is not used).</summary>
        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            if (matchInfo == null)
            {
                Debug.LogError("NetworkServer.Listen: no match");
                return false;
            }
            if (s_hostId < 0)
            {
                s_hostId = StandInNetwork.AddHost();
            }
            s_listening = true;
            s_listenMatch = matchInfo.networkId;
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_handlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            s_handlers.Remove(msgType);
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn = connectionId > 0 && connectionId < s_connections.Count ? s_connections[connectionId] : null;
            if (conn == null)
            {
                Debug.LogWarning(string.Format("NetworkServer.SendToClient: no connection {0}", connectionId));
                return;
            }
            conn.Send(msgType, msg);
        }

        /// <summary>Drops every client; each client's Disconnect handler runs when the news reaches it.</summary>
        public static void DisconnectAll()
        {
            foreach (NetworkConnection conn in s_connections.ToArray())
            {
                if (conn != null)
                {
                    conn.Disconnect();
                }
            }
        }

        /// <summary>A client's connect request arrives: accept it if listening for its match, else refuse it.</summary>
        internal static void Accept(NetworkConnection clientEnd, float sentTime)
        {
            if (!clientEnd.m_open)
            {
                return;
            }
            if (!s_listening || s_listenMatch != clientEnd.m_matchId)
            {
                StandInNetwork.Deliver(clientEnd, MsgType.Disconnect, new byte[0]);
                return;
            }
            NetworkConnection serverEnd = new NetworkConnection(s_hostId, s_connections.Count, s_handlers);
            serverEnd.m_connected = true;
            serverEnd.m_lastDelay = Time.unscaledTime - sentTime;
            serverEnd.m_peer = clientEnd;
            clientEnd.m_peer = serverEnd;
            serverEnd.m_matchId = clientEnd.m_matchId;
            s_connections.Add(serverEnd);
            // The acceptance goes out before the handler runs, so it reaches the client before anything the handler sends.
            StandInNetwork.Deliver(clientEnd, MsgType.Connect, new byte[0]);
            serverEnd.Dispatch(MsgType.Connect, new byte[0]);
        }

        internal static void RemoveConnection(NetworkConnection conn)
        {
            if (conn.connectionId > 0 && conn.connectionId < s_connections.Count && s_connections[conn.connectionId] == conn)
            {
                s_connections[conn.connectionId] = null;
            }
        }

        /// <summary>The matchmaker destroyed a match: stop listening for it and drop its clients.</summary>
        internal static void MatchDestroyed(NetworkID matchId)
        {
            if (s_listening && s_listenMatch == matchId)
            {
                s_listening = false;
            }
            foreach (NetworkConnection conn in s_connections.ToArray())
            {
                if (conn != null && conn.m_matchId == matchId)
                {
                    conn.Disconnect();
                }
            }
        }

        internal static void Reset()
        {
            s_handlers.Clear();
            s_connections.Clear();
            s_connections.Add(null);
            s_hostId = -1;
            s_listening = false;
        }
    }
}
