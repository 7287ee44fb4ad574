// Stand-in for CodeTalker's packet types (JSON and binary packets, the packet header) and compression choices.
namespace CodeTalker.Packets
{
    /// <summary>A packet sent as JSON; the public properties travel.</summary>
    public abstract class PacketBase
    {
        public abstract string PacketSourceGUID { get; }
    }

    /// <summary>A packet that writes and reads its own bytes; receivers find its type by signature.</summary>
    public abstract class BinaryPacketBase
    {
        public abstract string PacketSignature { get; }
        public abstract byte[] Serialize();
        public abstract void Deserialize(byte[] data);
    }

    /// <summary>What the network says about a received packet.</summary>
    public sealed class PacketHeader
    {
        /// <summary>The Steam id of the player who sent the packet.</summary>
        public string SenderID { get; }
        public PacketHeader(string senderID) { SenderID = senderID; }
    }
}

namespace CodeTalker.Compressors
{
    public enum CompressionType { None, Deflate, GZip, Brotli }
}
