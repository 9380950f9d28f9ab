// Stand-in for Unity's UNET transport layer (UnityEngine.Networking): NetworkConnection, NetworkTransport
// (GetCurrentRtt) and NetworkError. Underneath is StandInNetwork, not Unity API: the in-process wire. Both
// ends of a connection live in this process; everything sent (messages, connects, disconnects, matchmaker
// requests) waits in one queue and is delivered at the end of a later frame, so round-trip times are the
// unscaled time the last message each way spent queued.
using System;
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public enum NetworkError
    {
        Ok = 0,
        WrongHost = 1,
        WrongConnection = 2
    }

    public static class NetworkTransport
    {
        /// <summary>Round-trip time in milliseconds of the open connection (hostId, connectionId).</summary>
        public static int GetCurrentRtt(int hostId, int connectionId, out byte error)
        {
            NetworkConnection conn = StandInNetwork.FindOpen(hostId, connectionId);
            if (conn == null)
            {
                error = (byte)(StandInNetwork.HasHost(hostId) ? NetworkError.WrongConnection : NetworkError.WrongHost);
                return 0;
            }
            error = (byte)NetworkError.Ok;
            return conn.RoundTripMilliseconds();
        }
    }

    /// <summary>One end of a connection; the server and the client each hold their own end.</summary>
    public class NetworkConnection
    {
        public int hostId;
        public int connectionId;

        internal NetworkConnection m_peer;
        internal Dictionary<short, NetworkMessageDelegate> m_handlers;
        internal NetworkClient m_client;
        internal NetworkID m_matchId;
        internal bool m_open;
        internal bool m_connected;
        internal float m_lastDelay;

        internal NetworkConnection(int hostId, int connectionId, Dictionary<short, NetworkMessageDelegate> handlers)
        {
            this.hostId = hostId;
            this.connectionId = connectionId;
            m_handlers = handlers;
            m_open = true;
            StandInNetwork.Opened(this);
        }

        internal int RoundTripMilliseconds()
        {
            float back = m_peer != null ? m_peer.m_lastDelay : 0f;
            return (int)System.Math.Round((m_lastDelay + back) * 1000f);
        }

        internal void Send(short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            StandInNetwork.Deliver(m_peer, msgType, writer.ToArray());
        }

        /// <summary>Closes this end and tells the other end, whose Disconnect handler runs on delivery.</summary>
        internal void Disconnect()
        {
            if (!m_open)
            {
                return;
            }
            Close();
            if (m_peer != null)
            {
                StandInNetwork.Deliver(m_peer, MsgType.Disconnect, new byte[0]);
            }
        }

        internal void Close()
        {
            m_open = false;
            m_connected = false;
            StandInNetwork.Closed(this);
            if (m_client == null)
            {
                NetworkServer.RemoveConnection(this);
            }
        }

        internal void Receive(short msgType, byte[] data, float sentTime)
        {
            if (!m_open)
            {
                return;
            }
            m_lastDelay = Time.unscaledTime - sentTime;
            if (msgType == MsgType.Connect)
            {
                m_connected = true;
            }
            else if (msgType == MsgType.Disconnect)
            {
                Close();
            }
            Dispatch(msgType, data);
        }

        internal void Dispatch(short msgType, byte[] data)
        {
            NetworkMessageDelegate handler;
            if (!m_handlers.TryGetValue(msgType, out handler))
            {
                if (msgType != MsgType.Connect && msgType != MsgType.Disconnect)
                {
                    Debug.LogWarning(string.Format("No handler registered for message type {0} on host {1} connection {2}", msgType, hostId, connectionId));
                }
                return;
            }
            NetworkMessage message = new NetworkMessage();
            message.msgType = msgType;
            message.conn = this;
            message.m_data = data;
            handler(message);
        }
    }

    /// <summary>Not Unity API: the in-process wire and the state that StandInEngine.Reset clears.</summary>
    internal static class StandInNetwork
    {
        private struct Pending
        {
            public int Frame;
            public Action Work;
        }

        private static readonly List<Pending> s_queue = new List<Pending>();
        private static readonly List<NetworkConnection> s_open = new List<NetworkConnection>();
        private static int s_hostCount;

        static StandInNetwork()
        {
            StandInEngine.EndOfFrame += DeliverDue;
        }

        /// <summary>Queues work to run at the end of a later frame than this one.</summary>
        internal static void Post(Action work)
        {
            Pending pending = new Pending();
            pending.Frame = Time.frameCount;
            pending.Work = work;
            s_queue.Add(pending);
        }

        internal static void Deliver(NetworkConnection to, short msgType, byte[] data)
        {
            float sentTime = Time.unscaledTime;
            Post(() => to.Receive(msgType, data, sentTime));
        }

        private static void DeliverDue()
        {
            int due = 0;
            while (due < s_queue.Count && s_queue[due].Frame < Time.frameCount)
            {
                due++;
            }
            List<Pending> batch = s_queue.GetRange(0, due);
            s_queue.RemoveRange(0, due);
            foreach (Pending pending in batch)
            {
                try
                {
                    pending.Work();
                }
                catch (Exception e)
                {
                    StandInEngine.LogException(e);
                }
            }
        }

        internal static int AddHost()
        {
            return s_hostCount++;
        }

        internal static bool HasHost(int hostId)
        {
            return hostId >= 0 && hostId < s_hostCount;
        }

        internal static void Opened(NetworkConnection conn)
        {
            s_open.Add(conn);
        }

        internal static void Closed(NetworkConnection conn)
        {
            s_open.Remove(conn);
        }

        internal static NetworkConnection FindOpen(int hostId, int connectionId)
        {
            return s_open.Find(c => c.hostId == hostId && c.connectionId == connectionId);
        }

        /// <summary>Drops everything in flight, closes every connection and forgets the matches.</summary>
        internal static void Reset()
        {
            s_queue.Clear();
            foreach (NetworkConnection conn in s_open)
            {
                conn.m_open = false;
                conn.m_connected = false;
            }
            s_open.Clear();
            s_hostCount = 0;
            NetworkServer.Reset();
            Match.NetworkMatch.Reset();
            Utility.Reset();
        }
    }
}
