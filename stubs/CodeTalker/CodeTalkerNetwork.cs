// Stand-in for CodeTalker's lobby messaging (CodeTalker.Networking): packets serialised, sent and delivered to listeners.
using CodeTalker.Compressors;
using CodeTalker.Packets;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;

namespace CodeTalker.Networking
{
    /// <summary>A packet that went out: its target's Steam id (null for the whole lobby), the packet and its bytes.</summary>
    public sealed record SentPacket(string? TargetSteamID, object Packet, byte[] Data);

    /// <summary>A one-process lobby: the listeners are the local player's; other players' packets come in through ReceivePacket.</summary>
    public static class CodeTalkerNetwork
    {
        private static readonly Dictionary<Type, List<Delegate>> _listeners = new();

        /// <summary>Every packet sent, oldest first.</summary>
        public static readonly List<SentPacket> SentPackets = new();

        public static bool RegisterListener<T>(Action<PacketHeader, PacketBase> listener) where T : PacketBase => Add(typeof(T), listener);

        public static bool RegisterListener<T>(Action<PacketHeader, BinaryPacketBase> listener) where T : BinaryPacketBase => Add(typeof(T), listener);

        /// <summary>Sends to the whole lobby; the sender gets its own copy in the next frame.</summary>
        public static void SendNetworkPacket(PacketBase packet, CompressionType compressionType = CompressionType.None, CompressionLevel compressionLevel = CompressionLevel.Fastest)
            => Send(null, packet, compressionType, compressionLevel);

        public static void SendNetworkPacket(BinaryPacketBase packet, CompressionType compressionType = CompressionType.None, CompressionLevel compressionLevel = CompressionLevel.Fastest)
            => Send(null, packet, compressionType, compressionLevel);

        /// <summary>Sends to one player.</summary>
        public static void SendNetworkPacket(Player player, PacketBase packet, CompressionType compressionType = CompressionType.None, CompressionLevel compressionLevel = CompressionLevel.Fastest)
            => Send(player.Network_steamID, packet, compressionType, compressionLevel);

        public static void SendNetworkPacket(Player player, BinaryPacketBase packet, CompressionType compressionType = CompressionType.None, CompressionLevel compressionLevel = CompressionLevel.Fastest)
            => Send(player.Network_steamID, packet, compressionType, compressionLevel);

        /// <summary>Delivers a packet now, as if the player with that Steam id had sent it.</summary>
        public static void ReceivePacket(string senderSteamID, PacketBase packet) => Deliver(senderSteamID, Encode(packet, CompressionType.None, CompressionLevel.Fastest));

        public static void ReceivePacket(string senderSteamID, BinaryPacketBase packet) => Deliver(senderSteamID, Encode(packet, CompressionType.None, CompressionLevel.Fastest));

        private static bool Add(Type type, Delegate listener)
        {
            if (!_listeners.TryGetValue(type, out List<Delegate>? list)) _listeners[type] = list = new();
            if (list.Contains(listener)) return false;
            list.Add(listener);
            return true;
        }

        private static void Send(string? target, object packet, CompressionType type, CompressionLevel level)
        {
            byte[] data = Encode(packet, type, level);
            SentPackets.Add(new SentPacket(target, packet, data));
            string sender = Player._mainPlayer?.Network_steamID ?? "";
            if (target == null || target == sender) EngineHost.Post(() => Deliver(sender, data));
        }

        // Wire form: compression byte, then (compressed) kind flag, type tag and body.
        private static byte[] Encode(object packet, CompressionType type, CompressionLevel level)
        {
            MemoryStream output = new();
            output.WriteByte((byte)type);
            using (Stream codec = Codec(output, type, CompressionMode.Compress, level))
            using (BinaryWriter w = new(codec))
            {
                if (packet is BinaryPacketBase binary)
                {
                    byte[] body = binary.Serialize();
                    w.Write(true); w.Write(binary.PacketSignature); w.Write(body.Length); w.Write(body);
                }
                else
                {
                    w.Write(false); w.Write(packet.GetType().FullName!); w.Write(JsonConvert.SerializeObject(packet));
                }
            }
            return output.ToArray();
        }

        private static Stream Codec(Stream s, CompressionType type, CompressionMode mode, CompressionLevel level) => type switch
        {
            CompressionType.Deflate => mode == CompressionMode.Compress ? new DeflateStream(s, level, true) : new DeflateStream(s, mode, true),
            CompressionType.GZip => mode == CompressionMode.Compress ? new GZipStream(s, level, true) : new GZipStream(s, mode, true),
            CompressionType.Brotli => mode == CompressionMode.Compress ? new BrotliStream(s, level, true) : new BrotliStream(s, mode, true),
            _ => new BufferedStream(s),
        };

        private static void Deliver(string sender, byte[] data)
        {
            MemoryStream input = new(data, 1, data.Length - 1);
            using BinaryReader r = new(Codec(input, (CompressionType)data[0], CompressionMode.Decompress, default));
            bool binary = r.ReadBoolean();
            string tag = r.ReadString();
            byte[] body = binary ? r.ReadBytes(r.ReadInt32()) : Array.Empty<byte>();
            string json = binary ? "" : r.ReadString();
            PacketHeader header = new(sender);

            foreach ((Type type, List<Delegate> listeners) in _listeners.ToArray())
            {
                object packet;
                if (binary)
                {
                    if (!typeof(BinaryPacketBase).IsAssignableFrom(type)) continue;
                    BinaryPacketBase p = (BinaryPacketBase)Activator.CreateInstance(type, true)!;
                    if (p.PacketSignature != tag) continue;
                    p.Deserialize(body);
                    packet = p;
                }
                else if (type.FullName == tag) packet = JsonConvert.DeserializeObject(json, type)!;
                else continue;

                foreach (Delegate listener in listeners.ToArray())
                {
                    try { listener.DynamicInvoke(header, packet); }
                    catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
        }
    }
}
