// Stand-in for Unity's UNET messages (UnityEngine.Networking): MessageBase, NetworkWriter and NetworkReader
// (real bytes: little-endian numbers, a variable-length packed uint, length-prefixed UTF-8 strings),
// NetworkMessage, NetworkMessageDelegate and the system message types MsgType.Connect and MsgType.Disconnect.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    /// <summary>A message's fields go out in Serialize and come back, in the same order, in Deserialize.</summary>
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        internal byte[] m_data;

        /// <summary>Makes a T and fills it from the message's bytes.</summary>
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(new NetworkReader(m_data));
            return msg;
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        internal NetworkWriter()
        {
            m_writer = new BinaryWriter(m_stream);
        }

        internal byte[] ToArray()
        {
            m_writer.Flush();
            return m_stream.ToArray();
        }

        /// <summary>Seven bits a byte, low bits first; the top bit says another byte follows.</summary>
        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                m_writer.Write((byte)(value | 0x80));
                value >>= 7;
            }
            m_writer.Write((byte)value);
        }

        /// <summary>The byte count plus one, packed (0 for null), then the UTF-8 bytes.</summary>
        public void Write(string value)
        {
            if (value == null)
            {
                WritePackedUInt32(0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WritePackedUInt32((uint)bytes.Length + 1);
            m_writer.Write(bytes);
        }

        public void Write(float value)
        {
            m_writer.Write(value);
        }

        public void Write(double value)
        {
            m_writer.Write(value);
        }

        public void Write(bool value)
        {
            m_writer.Write(value);
        }

        public void Write(Vector2 value)
        {
            m_writer.Write(value.x);
            m_writer.Write(value.y);
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader m_reader;

        internal NetworkReader(byte[] buffer)
        {
            m_reader = new BinaryReader(new MemoryStream(buffer, false));
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                byte b = m_reader.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return value;
                }
            }
            throw new InvalidDataException("Packed uint is longer than five bytes");
        }

        public string ReadString()
        {
            uint length = ReadPackedUInt32();
            if (length == 0)
            {
                return null;
            }
            byte[] bytes = m_reader.ReadBytes((int)(length - 1));
            if (bytes.Length != length - 1)
            {
                throw new EndOfStreamException("String runs past the end of the message");
            }
            return Encoding.UTF8.GetString(bytes);
        }

        public float ReadSingle()
        {
            return m_reader.ReadSingle();
        }

        public double ReadDouble()
        {
            return m_reader.ReadDouble();
        }

        public bool ReadBoolean()
        {
            return m_reader.ReadBoolean();
        }

        public Vector2 ReadVector2()
        {
            float x = m_reader.ReadSingle();
            float y = m_reader.ReadSingle();
            return new Vector2(x, y);
        }
    }
}
