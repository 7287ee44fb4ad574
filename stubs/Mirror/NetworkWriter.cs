// Stand-in for Mirror's NetworkWriter, NetworkReader, their pool and the command registry (Mirror.RemoteCalls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Mirror
{
    public class NetworkWriter
    {
        private readonly MemoryStream _stream = new();

        public int Position { get => (int)_stream.Position; set => _stream.Position = value; }
        public void Reset() { _stream.SetLength(0); }
        public byte[] ToArray() => _stream.ToArray();

        public void WriteByte(byte value) => _stream.WriteByte(value);
        public void WriteBytes(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);
        public void WriteBool(bool value) => WriteByte(value ? (byte)1 : (byte)0);
        public void WriteVarULong(ulong value)
        {
            while (value >= 0x80) { WriteByte((byte)(value | 0x80)); value >>= 7; }
            WriteByte((byte)value);
        }
        /// <summary>A string as its UTF-8 length plus one (0 for null) and its bytes.</summary>
        public void WriteString(string? value)
        {
            if (value == null) { WriteVarULong(0); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            // Mirror writes the size as a two-byte ushort; this stub writes a variable-length
            // integer, so its bytes differ from Mirror's, for example one byte for "abc" (size 4)
            // instead of two.
            WriteVarULong((ulong)bytes.Length + 1);
            WriteBytes(bytes, 0, bytes.Length);
        }
    }

    public class NetworkReader
    {
        private readonly byte[] _buffer;
        public int Position { get; set; }

        public NetworkReader(byte[] bytes) { _buffer = bytes; }
        public NetworkReader(ArraySegment<byte> segment) { _buffer = segment.ToArray(); }

        public int Remaining => _buffer.Length - Position;

        public byte ReadByte()
        {
            if (Position >= _buffer.Length) throw new EndOfStreamException("ReadByte out of range: " + this);
            return _buffer[Position++];
        }
        public bool ReadBool() => ReadByte() != 0;
        public ulong ReadVarULong()
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = ReadByte();
                value |= (ulong)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
        }
        public string? ReadString()
        {
            ulong size = ReadVarULong();
            if (size == 0) return null;
            int length = (int)size - 1;
            if (length > Remaining) throw new EndOfStreamException("ReadString out of range: " + this);
            string s = Encoding.UTF8.GetString(_buffer, Position, length);
            Position += length;
            return s;
        }
        public override string ToString() => $"[{Position}/{_buffer.Length}]";
    }

    public sealed class NetworkWriterPooled : NetworkWriter, IDisposable
    {
        public void Dispose() => NetworkWriterPool.Return(this);
    }

    public static class NetworkWriterPool
    {
        private static readonly Stack<NetworkWriterPooled> _pool = new();
        public static NetworkWriterPooled Get()
        {
            lock (_pool)
            {
                NetworkWriterPooled w = _pool.Count > 0 ? _pool.Pop() : new NetworkWriterPooled();
                w.Reset();
                return w;
            }
        }
        public static void Return(NetworkWriterPooled writer) { lock (_pool) _pool.Push(writer); }
    }

    public static class Extensions
    {
        /// <summary>A hash that is the same on every machine and run (FNV-1a of the characters).</summary>
        public static int GetStableHashCode(this string text)
        {
            unchecked
            {
                uint hash = 0x811c9dc5;
                foreach (char c in text) hash = (hash ^ c) * 0x01000193;
                return (int)hash;
            }
        }
    }
}

namespace Mirror.RemoteCalls
{
    public delegate void RemoteCallDelegate(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection);

    public static class RemoteProcedureCalls
    {
        private static readonly Dictionary<ushort, (Type type, string name, RemoteCallDelegate func, bool requiresAuthority)> _calls = new();

        public static ushort RegisterCommand(Type componentType, string functionFullName, RemoteCallDelegate func, bool requiresAuthority)
        {
            ushort hash = (ushort)(functionFullName.GetStableHashCode() & 0xFFFF);
            // Mirror checks whether another function already holds this 16-bit hash and reports
            // the clash; here a later registration silently replaces the earlier one.
            lock (_calls) _calls[hash] = (componentType, functionFullName, func, requiresAuthority);
            return hash;
        }

        /// <summary>Runs the handler registered under the hash for a component of its type; false if there is none.</summary>
        public static bool Invoke(int functionHash, NetworkBehaviour component, NetworkReader reader, NetworkConnectionToClient? senderConnection)
        {
            (Type type, string name, RemoteCallDelegate func, bool requiresAuthority) call;
            lock (_calls) if (!_calls.TryGetValue((ushort)(functionHash & 0xFFFF), out call)) return false;
            if (!call.type.IsInstanceOfType(component)) return false;
            call.func(component, reader, senderConnection!);
            return true;
        }
    }
}
