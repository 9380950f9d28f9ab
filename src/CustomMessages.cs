/*
 * Defines the message type IDs and the UNET MessageBase payloads exchanged between peers in a
 * networked match. Each payload class writes its fields in a fixed order in Serialize and reads
 * them back in the same order and types in Deserialize. Any field change must therefore be made to
 * both methods together. Integer fields go through the packed unsigned 32-bit form and are cast
 * back to int on read.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomMessages
{
    // Add message type here
    public static readonly short k_introMessageID   = 1000;
    /// <summary>
    /// IDs run consecutively from 1000 and must stay unique, since each short selects how an
    /// incoming message is handled.
    /// </summary>
    public static readonly short k_ready            = 1001;
    public static readonly short k_startGame        = 1002;
    public static readonly short k_pendingDamageUpdate = 1003;
    public static readonly short k_noteStart        = 1004;
    public static readonly short k_noteHold         = 1005;
    public static readonly short k_noteRelease      = 1006;
    public static readonly short k_noteMissed       = 1007;
    public static readonly short k_tapHit           = 1008;
    public static readonly short k_battleBar        = 1009;
    public static readonly short k_bombUpdate       = 1010;
    public static readonly short k_clockPing        = 1011;
    public static readonly short k_clockPong        = 1012;
    public static readonly short k_abilityStart     = 1013;

    /// <summary>
    /// Adding a field means appending a write in Serialize and a read at the same position in
    /// Deserialize; otherwise every later field is read from the wrong bytes.
    /// </summary>
    public class GameInfo : MessageBase
    {
        public string   Name;
        public string   Track;
        public string   Champion;
        public string   Character;
        public string   Arena;
        public float    CalibrationOffset;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(Name);
            writer.Write(Track);
            writer.Write(Champion);
            writer.Write(Character);
            writer.Write(Arena);
            writer.Write(CalibrationOffset);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Name = reader.ReadString();
            Track = reader.ReadString();
            Champion = reader.ReadString();
            Character = reader.ReadString();
            Arena = reader.ReadString();
            CalibrationOffset = reader.ReadSingle();
        }

    }
    /// <summary>
    /// Has no fields, so nothing is written; the message ID alone carries the signal.
    /// </summary>
    public class Ready : MessageBase
    {
    }
    /// <summary>
    /// Carries no data; the message type alone signals that the sender's ability started.
    /// </summary>
    public class AbilityStart : MessageBase
    {
    }
    /// <summary>
    /// Carries the server-side and client-side pending damage as two floats, server first.
    /// </summary>
    public class Damage : MessageBase
    {
        public float m_serverPendingDamage;
        public float m_clientPendingDamage;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(m_serverPendingDamage);
            writer.Write(m_clientPendingDamage);
        }

        public override void Deserialize(NetworkReader reader)
        {
            m_serverPendingDamage = reader.ReadSingle();
            m_clientPendingDamage = reader.ReadSingle();
        }
    }
    /// <summary>
    /// The note index uses the packed form, which takes fewer bytes for small values; the timestamp
    /// and flick vector follow as raw floats.
    /// </summary>
    public class NoteStart : MessageBase
    {
        public uint NoteIdx;
        public float TimeStamp;
        public Vector2 Flick;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32(NoteIdx);
            writer.Write(TimeStamp);
            writer.Write(Flick);
        }

        public override void Deserialize(NetworkReader reader)
        {
            NoteIdx         = reader.ReadPackedUInt32();
            TimeStamp       = reader.ReadSingle();
            Flick           = reader.ReadVector2();
        }

    }
    /// <summary>
    /// Extends NoteStart's layout with a held flag before the timestamp and a missed flag at the
    /// end, so the two classes cannot read each other's bytes.
    /// </summary>
    public class NoteUpdate : MessageBase
    {
        public uint    NoteIdx;
        public bool    Held;
        public float   TimeStamp;
        public Vector2 Flick;
        public bool    Missed;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32(NoteIdx);
            writer.Write(Held);
            writer.Write(TimeStamp);
            writer.Write(Flick);
            writer.Write(Missed);
        }

        public override void Deserialize(NetworkReader reader)
        {
            NoteIdx         = reader.ReadPackedUInt32();
            Held            = reader.ReadBoolean();
            TimeStamp       = reader.ReadSingle();
            Flick           = reader.ReadVector2();
            Missed          = reader.ReadBoolean();
        }
    }
    public class TapNoteHit : MessageBase
    {
        public int Quality;
        public int PlayerIdx;

        public override void Serialize(NetworkWriter writer)
        {
            // Casting to uint and back keeps the bit pattern, so int values round-trip; negative
            // values take the largest packed encoding.
            writer.WritePackedUInt32((uint)Quality);
            writer.WritePackedUInt32((uint)PlayerIdx);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Quality = (int)reader.ReadPackedUInt32();
            PlayerIdx = (int)reader.ReadPackedUInt32();
        }
    }
    public class BattleBar : MessageBase
    {
        public float Position;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(Position);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Position = reader.ReadSingle();
        }
    }
    public class ClockPing : MessageBase
    {
        /// <summary>
        /// TimeStamp is the only double and is written first; the three fields after it are floats,
        /// so changing either type shifts every later read.
        /// </summary>
        public double TimeStamp;
        public float UncalibratedServerTime;
        public float UncalibratedClientTime;
        public float PingTime;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(TimeStamp);
            writer.Write(UncalibratedServerTime);
            writer.Write(UncalibratedClientTime);
            writer.Write(PingTime);
        }

        public override void Deserialize(NetworkReader reader)
        {
            TimeStamp = reader.ReadDouble();
            UncalibratedServerTime = reader.ReadSingle();
            UncalibratedClientTime = reader.ReadSingle();
            PingTime = reader.ReadSingle();
        }
    }
    public class BombUpdate : MessageBase
    {
        public int BombID;
        public bool Defused;
        public float Damage;
        public int TapsRemaining;

        public override void Serialize(NetworkWriter writer)
        {
            // BombID and TapsRemaining use the packed form, while Defused and Damage are written
            // raw between them.
            writer.WritePackedUInt32((uint)BombID);
            writer.Write(Defused);
            writer.Write(Damage);
            writer.WritePackedUInt32((uint)TapsRemaining);
        }

        public override void Deserialize(NetworkReader reader)
        {
            BombID = (int)reader.ReadPackedUInt32();
            Defused = reader.ReadBoolean();
            Damage = reader.ReadSingle();
            TapsRemaining = (int)reader.ReadPackedUInt32();
        }
    }
}
