// Stand-in for Unity's UNET NetworkClient (UnityEngine.Networking): connects to the NetworkServer listening
// for a match, in this process, over the in-process wire. Its Connect handler runs once the server has
// accepted; a refused connect, or the server dropping it, runs its Disconnect handler.
using System.Collections.Generic;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        private readonly Dictionary<short, NetworkMessageDelegate> m_handlers = new Dictionary<short, NetworkMessageDelegate>();
        private NetworkConnection m_connection;

        public bool isConnected
        {
            get { return m_connection != null && m_connection.m_connected; }
        }

        public void Connect(MatchInfo matchInfo)
        {
            if (matchInfo == null)
            {
                Debug.LogError("NetworkClient.Connect: no match");
                return;
            }
            Disconnect();
            NetworkConnection clientEnd = new NetworkConnection(StandInNetwork.AddHost(), 1, m_handlers);
            clientEnd.m_client = this;
            clientEnd.m_matchId = matchInfo.networkId;
            m_connection = clientEnd;
            float sentTime = Time.unscaledTime;
            StandInNetwork.Post(() => NetworkServer.Accept(clientEnd, sentTime));
        }

        /// <summary>Closes the connection; the server's Disconnect handler runs when the news reaches it.</summary>
        public void Disconnect()
        {
            if (m_connection != null)
            {
                m_connection.Disconnect();
            }
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_handlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            m_handlers.Remove(msgType);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogWarning(string.Format("NetworkClient.Send: not connected, message type {0} dropped", msgType));
                return false;
            }
            m_connection.Send(msgType, msg);
            return true;
        }

        /// <summary>Round-trip time in milliseconds, from the last message delivered each way; 0 when not connected.</summary>
        public int GetRTT()
        {
            return isConnected ? m_connection.RoundTripMilliseconds() : 0;
        }
    }
}
